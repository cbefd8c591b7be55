/*
 * Level4 game UI controller that currently only runs the base class Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Level3;


namespace Level4
{
    public class GameUIController : BaseGameUIController
    {


         protected override void Awake()
         {
             base.Awake();
         }

        


    }
}
