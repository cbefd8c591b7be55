/*
 * Manages the level page. It exposes itself as a static Instance and reads the level number from
 * its namespace. Once loading is removed it starts the game, behind a scene lock for every level
 * but Level1. Starting the game activates the view, waits for its preload, plays the intro story
 * and then shows the UI.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Level2
{
    public class LevelPageManager : GamePageManager
    {
        /// <summary>
        /// Set in Awake; the last instance to wake overwrites it.
        /// </summary>
        public static LevelPageManager Instance;

        [Space] public GameUIController uiController;
        public GameViewController gameViewController;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;

            // Both lookups run after base.Awake, reading the typed controllers from the base
            // controller references.
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {
        }


        protected override int GetLevelIndex()
        {
            // For namespace Level2 the last character is "2", which parses to 2. Only one
            // character is read, and a non-digit would make int.Parse throw.
            string currentNamespace = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentNamespace);
            //截取最后一个字符
            int index = int.Parse(currentNamespace.Substring(currentNamespace.Length - 1, 1));
            return index;
        }


        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();

            var name = $"Level{currentLevelIndex}";
            // Level1 starts at once. Any other level first goes through ShowSceneLock and starts
            // in its callback.
            if (name == "Level1")
            {
                StartGame();
            }
            else
            {
                ShowSceneLock(name, () =>
                {
                    StartGame();
                });
            }
        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // The handler is attached before StartPreLoad, so it is in place when preloading
            // completes. It drops the block layer, plays the story and then shows the UI after 0.5
            // s.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove(0.0f);
                gameViewController.ShowStory(() =>
                {
                    uiController.StartCoroutine(uiController.ShowUI(0.5f));
                });
            };

            gameViewController.StartPreLoad();
        }

        protected override void OnUnlockContents()
        {
            uiController.UnlockToolsAndDecoras();
        }

        protected override void OnUnlockLevels()
        {
            uiController.UnlockLevels();
        }
    }
}
