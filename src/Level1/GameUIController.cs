/*
 * Level1 game UI controller whose Awake only calls the base, so all of its behaviour is inherited.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace Level1
{
    public class GameUIController : BaseGameUIController
    {
        protected override void Awake()
        {
            base.Awake();
        }
    }
}
