/*
 * Empty subclass of BaseGameUIController; Awake only defers to the base.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FinishUIController : BaseGameUIController
{
    protected override void Awake()
    {
        base.Awake();
    }

}
