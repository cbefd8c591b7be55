/*
 * Sets up Level 1 at scene start and launches it once loading is done. Awake publishes the static
 * Instance and gets the level's UI and view controllers, which GameViewController reaches through
 * Instance. After loading, level 1 starts at once while other indices go through ShowSceneLock
 * first. StartGame then preloads the view and plays the opening story, and shows the UI when the
 * story ends.
 */
using UnityEngine;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace Level1
{
    public class LevelPageManager : GamePageManager
    {
        public static LevelPageManager Instance;
        [Space]
        public GameUIController uiController;
        public GameViewController gameViewController;

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {
        }

        protected override int GetLevelIndex()
        {
            string currentLevelName = MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentLevelName);
            // Only the namespace's last character is parsed: "Level1" gives 1, so the namespace
            // must end in a single digit or int.Parse throws.
            int levelIndex = int.Parse(currentLevelName.Substring(currentLevelName.Length - 1, 1));
            return levelIndex;
        }

        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();
            string levelStr = "Level" + currentLevelIndex;
            if (levelStr == "Level1")
            {
                StartGame();
                return;
            }
            else
            {
                ShowSceneLock(levelStr, () =>
                {
                    StartGame();
                });
            }
        }

        public void StartGame()
        {
            //开场动画或者话剧
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // The handler is attached before StartPreLoad so it is in place when OnPreloaded
            // fires; it removes the block layer shown above.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();
                gameViewController.ShowStory(() =>
                {
                    //展示UI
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
