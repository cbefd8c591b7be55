/*
 * Start looks for a Feather/Tools child and, if it exists, hands it to the base class's
 * collision-trigger tool setup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Level2 {
    public class GameUIController :  BaseGameUIController {
        protected override void Awake() {
            base.Awake();
        }

        protected override void Start() {
            if (transform.Find("Feather/Tools") != null) {
                SetUpAllCollisionTriggerTools(transform.Find("Feather/Tools").transform);
            }
        }
    }
}
