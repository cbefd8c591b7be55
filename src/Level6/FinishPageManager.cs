/*
 * Level6 page manager for the closing scene: a singleton that finds the "Canvas" and "GameView"
 * objects by name for its UI and view controllers. Once loading is removed it always shows the
 * scene lock. StartFinish then preloads the view, plays its story and shows the UI with argument
 * 2. SetLevelComplete, reached from FinishGameViewController.OnGameDone, saves the completion
 * count, keeps input blocked for 1 s and loads the map page.
 */
using UnityEngine;
using System.Collections;

namespace Level6
{
    public class FinishPageManager : GamePageManager
    {
        public static FinishPageManager Instance;
        
        [Space]
        public FinishUIController uiController;
        public FinishGameViewController gameViewController;

        
        
        protected override void Awake()
        {
            base.Awake();
            
            Instance = this;
            // Both lookups depend on exact object names in the scene; if either object is missing,
            // calling GetComponent on the null result throws in Awake.
            uiController = GameObject.Find("Canvas").GetComponent<FinishUIController>();
            gameViewController = GameObject.Find("GameView").GetComponent<FinishGameViewController>();
        }
        


        protected override void Init()
        {
            
        }

        protected override int GetLevelIndex()
        {
            string currentLevelName = System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentLevelName);
            // Namespace "Level6" gives 6.
            int levelIndex = int.Parse(currentLevelName.Substring(currentLevelName.Length - 1, 1));

            return levelIndex;
        }

        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();
            string curLevelIndex = "Level" + currentLevelIndex;
            ShowSceneLock(curLevelIndex, () =>
            {
                StartFinish();
            });
           

        }

        public void StartFinish()
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // Attached before StartPreLoad so it is in place when preloading completes; it lifts
            // the block layer and chains the story, then the UI.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove(0);
                gameViewController.ShowStory(() =>
                {
                    uiController.StartCoroutine(uiController.ShowUI(2));
                });
            };
            gameViewController.StartPreLoad();
            
        }


        protected override void OnUnlockContents()
        {
            
        }

        protected override void OnUnlockLevels()
        {
            
        }

        public override void SetLevelComplete()
        {
            StartCoroutine(ShowLevelComplete());
        }

        IEnumerator ShowLevelComplete()
        {
            // The block layer stays up through the 1 s pause so nothing can be tapped before
            // MapPage loads.
            BlockLayer.Show("BlockLayer2");
            UnlockManager.instance.SaveLvCompleteCount();
            yield return new WaitForSeconds(1f);
            BlockLayer.Remove();
            Loading.Create("MapPage");
        }
    }
}
