/*
 * Level5 page manager: a singleton that picks up the Level5 UI and game view controllers and
 * starts play once loading is removed. OnLoadingRemoved starts at once for level 1 and otherwise
 * waits for the scene lock. StartGame blocks input and preloads the game view, then plays the
 * opening story and finally shows the UI. The unlock hooks forward to the UI controller.
 */
using UnityEngine;

namespace Level5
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
            
            // Set in Awake so scripts such as GuitarPopup can read it from their Start.
            Instance = this;
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }
        


        protected override void Init()
        {
        }

        protected override int GetLevelIndex()
        {
            string currentLevelName = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentLevelName);
            // The level number is the namespace's last character, so "Level5" gives 5; only one
            // digit is read.
            int levelIndex = int.Parse(currentLevelName.Substring(currentLevelName.Length - 1, 1));

            return levelIndex;
        }

        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();
            
            string curLevelIndex = "Level" + currentLevelIndex;
            if (curLevelIndex == "Level1")
            {
                StartGame();
            }
            else
            {
                // The game starts only from the scene lock's callback.
                ShowSceneLock(curLevelIndex, () =>
                {
                    StartGame();
                });
            }
        }

        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // The handler is attached before StartPreLoad so it is in place when preloading
            // reports completion. It lifts the block layer, then chains the story and then the UI.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove(0);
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
