/*
 * Page manager for this level. It exposes a static Instance, resolves the level's UI and view
 * controllers, and after loading optionally shows a scene lock before starting the game. Starting
 * the game blocks input until the view controller has preloaded, then plays the story and only
 * afterwards shows the UI.
 */
using System.Reflection;
using UnityEngine;
namespace Level3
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
            // Assigned after base.Awake, so other scripts can reach this manager once it has
            // woken.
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

            // Uses the last character of the namespace as the index: "Level3" gives 3. Only a
            // single trailing digit is read.
            int levelIndex = int.Parse(currentLevelName.Substring(currentLevelName.Length - 1, 1));
            return levelIndex;
        }

        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();
            string sceneName = "Level" + currentLevelIndex;
            // Level1 starts directly; every other level goes through ShowSceneLock first.
            if (sceneName == "Level1")
			{
                StartGame();
            }else
			{
                ShowSceneLock(sceneName, () => {
                    StartGame();
                });
			}

        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // Subscribed before StartPreLoad so the handler is in place when preloading finishes.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove();
                gameViewController.ShowStory(() =>
                {
                    uiController.StartCoroutine(uiController.ShowUI());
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
