/*
 * Level5's UI controller; it adds nothing to BaseGameUIController beyond calling its Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

namespace Level5
{
    public class GameUIController : BaseGameUIController
    {
        #region System

        protected override void Awake()
        {
            base.Awake();
        }
        #endregion
    }
}
