/*
 * Coordinates the Level4 page. Awake publishes the instance and resolves the typed UI and view
 * controllers. The level index is read from the namespace. Once loading is removed, the game
 * starts either directly or after a scene lock. Starting preloads the game view, plays its story,
 * then shows the UI; unlock events are passed to the UI controller.
 */
using UnityEngine;
using Bone2D;

namespace Level4
{
    /// <summary>
    /// 当前Level4的关卡管理器
    /// </summary>
    public class LevelPageManager : GamePageManager
    {
        public static LevelPageManager Instance;

        [Space]
        public GameUIController uiController;
        public GameViewController gameViewController;


        #region System

        protected override void Awake()
        {
            base.Awake();
            // Instance and the typed controllers are set after base.Awake, from the base
            // controller references.
            Instance = this;
            uiController = baseGameUIController.GetComponent<GameUIController>();
            gameViewController = baseGameViewController.GetComponent<GameViewController>();
        }

        protected override void Init()
        {
        }

        #endregion

        /// <summary>
        /// 获取当前的关卡索引
        /// </summary>
        /// <returns></returns>
        protected override int GetLevelIndex()
        {
            // Example: the declaring type is in namespace Level4, so the last character, 4, is
            // parsed. Only one trailing digit is read.
            string currentLevelName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Namespace;
            Debug.Log("currentLevelName: " + currentLevelName);

            int levelIndex = int.Parse(currentLevelName.Substring(currentLevelName.Length - 1, 1));
            return levelIndex;
        }

        #region 场景Loading

        protected override void OnLoadingRemoved()
        {
            base.OnLoadingRemoved();

            string page = "Level" + currentLevelIndex;
            // Only Level1 skips the scene lock.
            if (page == "Level1")
            {
                StartGame();
            }
            else
            {
                ShowSceneLock(page, () =>
                {
                    StartGame();
                });
            }
        }

        #endregion

        #region 道具弹框


        /// <summary>
        /// 开始游戏
        /// </summary>
        public void StartGame()
        {
            BlockLayer.Show("BlockLayer2");
            gameViewController.gameObject.SetActive(true);
            // Subscribed before StartPreLoad so the preload event can't be missed; the block layer
            // stays up until preloading ends.
            gameViewController.OnPreloaded += () =>
            {
                BlockLayer.Remove(0f);

                gameViewController.ShowStory(() =>
                {
                    uiController.StartCoroutine(uiController.ShowUI(0.5f));
                });
            };

            gameViewController.StartPreLoad();
        }
        #endregion


        #region 解锁道具拖拽物体
        protected override void OnUnlockContents()
        {
            uiController.UnlockToolsAndDecoras();
        }

        protected override void OnUnlockLevels()
        {
            uiController.UnlockLevels();
        }

        #endregion
    }

}
