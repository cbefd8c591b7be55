/*
 * Drives the Level5 play scene: the opening story, zooms of the container and background, and five
 * tools the player completes. Some tools act directly on the scene: the table cloth taps, and the
 * net that carries targets into two bottles. The others (food, fruit, guitar) open a second popup
 * whose result comes back through OnFoodFinish, OnFruitFinish and OnGuitarFinish. Each finished
 * tool is reported with SetToolDone. The OnAllToolsDone override hides the UI, swaps the container
 * for the finish story and ends the game when that story ends. LevelPageManager holds the instance
 * and starts it through StartPreLoad and ShowStory.
 */
using Bone2D;
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


namespace Level5
{
    public class GameViewController : BaseGameViewController
    {
        [Space] 
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;
        public CollisionTriggerTool NetTool;
        
        public SpriteTouch tableTouch;

        public Armature TableArm;
        public Slot TableStyle;
        /// <summary>
        /// Bowl slots switched to display 0 once the food popup finishes.
        /// </summary>
        public Slot[] bowlSlots = new Slot[4];

        public ParticleSystem musicParticle;
        public ParticleSystem tableParticle;
        
        Transform bottleGroup;
        Transform curLid;
        /// <summary>
        /// Replaced in Awake with every DOTweenAnimation under bottleGroup, in hierarchy order. The
        /// net logic fills entries 0–9 through curFirefileIndex, so ten entries are used.
        /// </summary>
        DOTweenAnimation[] bottleFirefiles = new DOTweenAnimation[10];
        
        /// <summary>
        /// Next display index for the table cloth slot; it starts at 1 and becomes 2 one second
        /// after the first tap.
        /// </summary>
        int tableIndex = 1;
        /// <summary>
        /// Count of targets caught with the net, from 0 to 10; catches 0–4 go to bottle1 and 5–9 to
        /// bottle2.
        /// </summary>
        int curFirefileIndex;
        /// <summary>
        /// Lets OnTool2FireClick pass only once; nothing in this class sets it back to true.
        /// </summary>
        bool couldFire = true;
        Vector3 curlidPos = Vector3.zero;

        void Awake()
        {
            bottleGroup = container.Find("bottleGroup");
            bottleFirefiles = bottleGroup.GetComponentsInChildren<DOTweenAnimation>();
        }

        protected override void Start()
        {
          base.Start();
          tableTouch.onDown.AddListener(OnTableTouch);
        }
        
        void Update()
        {
            // Pressing A jumps straight to the end-of-tools sequence.
            if (Input.GetKeyDown(KeyCode.A))
            {
                OnAllToolsDone();

            }
        
            
        }

        // 开始剧情动画
        public void ShowStory(System.Action callBack)
        {
            startStory.StartStory();
            // callBack, which starts the UI in LevelPageManager, runs first; then the background
            // music switches to the dating track.
            startStory.OnStoryEnd += () =>
            {
                callBack();
                PlayBgMusicGently("BGM/dating");
            };
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();    
        }

        
        
        //放大身体
        public void ZoomInBody()
        {
            // Scale and move share 0.4 s and OutQuart so they finish together; the target values
            // are in the container's local space.
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutQuart);
        }
        
        //放大头部
        public void ZoomInHead(System.Action callback = null)
        {
            // Container and background zoom together over 2 s to slightly different targets. Only
            // the container's move reports completion to callback.
            float duration = 2f;
            Ease ease = Ease.OutQuad;
            
            container.DOScale(1.3f, duration).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), duration).SetEase(ease).OnComplete(() =>
            {
                if (callback != null)
                    callback();
            });
            bg.DOScale(1.2f, duration).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), duration).SetEase(ease);
            
        }

        public void ZoomOut(System.Action callback = null)
        {
            // Returns container and background to scale 1 at the origin over 1.2 s, undoing either
            // zoom.
            float duration = 1.2f;
            Ease ease = Ease.OutQuad;
            container.DOScale(1f, duration).SetEase(ease);
            container.DOLocalMove(new Vector3(0, 0, 0), duration).SetEase(ease).OnComplete(() =>
            {
                if (callback != null)
                    callback();
            });
            bg.DOScale(1f, duration).SetEase(ease);
            bg.DOLocalMove(new Vector3(0, 0, 0), duration).SetEase(ease);
        }

        public void OnTool1TableHover(CollisionTriggerTool tool)
        {
            // When the table tool lands on its target, the arrow is hidden and the tool flies to
            // the target. It then returns to its drag start while the table armature turns white
            // over 0.3 s, and the table touch becomes tappable with a hand tip.
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                tool.drager.BackPosition();

                CommonToolLogicManager.Instance.HandleArmatureAlphaChange(TableArm, Color.white, 0.3f, null);
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position, true);
            
                tableTouch.touchEnable = true;
                LevelPageManager.Instance.uiController.ShowHandClickTip(tableTouch.transform.position);
            
                tool.RemoveCurrentCollider(() =>
                {
                    
                },true);
                
                
            });
        }
        
        //质感桌布
        void OnTableTouch()
        {
            AudioManager.Instance.PlaySoundEffect("drop", 1,0);
            tableTouch.touchEnable = false;
            LevelPageManager.Instance.uiController.HideHandClickTip();
            
            this.tableTouch.GetComponentInParent<Slot>().displayIndex = tableIndex;
            tableParticle.Play();
        
            // Trace: with tableIndex 1, the first tap shows display 1; a second later the touch is
            // re-enabled and tableIndex becomes 2. The second tap shows display 2, and because 2
            // is not below 2, the second bar opens instead.
            if (tableIndex < 2)
            {
                StartCoroutine(DelayCallBack(1, () =>
                {
                    tableTouch.touchEnable = true;
                    LevelPageManager.Instance.uiController.ShowHandClickTip(tableTouch.transform.position);
                    tableIndex++;
                }));
            }else
            {
                LevelPageManager.Instance.uiController.ShowSecondBar(0);
            }
        }
        
        //颜色桌布(已做无剧情情况判断处理)
        public void OnChangeTable(GameObject go)
        {
            // Hides the cloth slot (display -1) and uses the chosen button's sibling index as the
            // table style, so the button order must match the style slot's display list.
            this.tableTouch.GetComponentInParent<Slot>().displayIndex = -1;
            GamePageManager.gamePageInstance.PlayRandomSoundImmediately();
            int index = DisplayGameObjects.GetIndexInParent(go);
            TableStyle.displayIndex = index;
            
            LevelPageManager.Instance.PlayQuanpingRandomSmallParticleAt(tableTouch.transform.position);
        }

        /// <summary>
        /// Confirming is what marks TableTool done; picking a colour in OnChangeTable alone does
        /// not.
        /// </summary>
        public void OnTableConfirmed()
        {
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(tableTouch.transform.position);
            SetToolDone("TableTool", true);
        }
        
        // 点火
        public void OnTool2FireHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
        }

        public void OnTool2FireClick(CollisionTriggerTool tool)
        {
            if (!couldFire)
                return;

            couldFire = false;
            LevelPageManager.Instance.uiController.HideFirstBar();
            // The bottles and net slide in only after the book button has hidden. Bottle child 1
            // moves first to x 2.2, then child 0 to 0.9, while the net moves to local x 150 and a
            // hand tip then points from it to the background.
            LevelPageManager.Instance.uiController.HideBookBtn(() =>
            {
                bottleGroup.GetChild(1).DOLocalMoveX(2.2f, 0.5f).SetEase(Ease.OutBack).OnComplete(
                    () => { bottleGroup.GetChild(0).DOLocalMoveX(0.9f, 0.5f).SetEase(Ease.OutBack); });
                NetTool.transform.DOLocalMoveX(150f, 0.5f).OnComplete(() =>
                {
                    LevelPageManager.Instance.uiController.ShowHandTip(NetTool.transform.position, bg.transform.position);
                });
            });
        }
        
        // 渔网
        public void OnNetToolHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            
            // The first five catches (index 0–4) use bottle1's lid and later ones use bottle2's.
            // lidPos is a marker under the same bottle.
            if(curFirefileIndex<5)
            {
                curLid=bottleGroup.Find("bottle1/lid");
            }
            else
            {
                curLid=bottleGroup.Find("bottle2/lid");
            }
            curlidPos = curLid.parent.Find("lidPos").position;

            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position);
            tool.RemoveCurrentCollider(() =>
            {

            }, false);

            
            // Stops the path tween on the target's parent so that path motion does not compete
            // with the jump below.
            currentTarget.GetComponentInParent<DOTweenPath>().DOKill();
            
            
            currentTarget.transform.DOScale(Vector3.one * 0.5f, 1);
            // The caught target shrinks to half size over 1 s while jumping (power 3, one jump) to
            // the lid marker. It then moves for 0.5 s onto its bottleFirefiles entry and is
            // destroyed, and that entry's sprite fades in over 0.3 s.
            currentTarget.transform.DOJump(curlidPos, 3, 1, 1f).OnComplete(() =>
            {
                currentTarget.transform.DOMove(bottleFirefiles[curFirefileIndex].transform.position, 0.5f).OnComplete(() =>
                {
                    Destroy(currentTarget.gameObject);

                    bottleFirefiles[curFirefileIndex].GetComponent<SpriteRenderer>().DOFade(1, 0.3f);
                    // curFirefileIndex is read and advanced inside these callbacks, so it counts
                    // catches as they land, not as they start.
                    curFirefileIndex++;

                    // After the tenth catch the net is hidden and returned and the bars come back.
                    // After a 1 s delay, both bottles slide 4.5 to the left one after the other,
                    // and then the net moves to x 650 and is destroyed. FireTool is marked done
                    // immediately, not after the slide.
                    if (curFirefileIndex >= 10)
                    {
                        tool.GetComponent<Image>().enabled = false;
                        tool.drager.BackPosition();
                        LevelPageManager.Instance.uiController.ShowFirstBar();
                        LevelPageManager.Instance.uiController.ShowBtnBook();
                        bottleGroup.GetChild(0).DOLocalMoveX(-4.5f, 0.5f).SetRelative().OnComplete(
                            () =>
                            {
                                bottleGroup.GetChild(1).DOLocalMoveX(-4.5f, 0.5f).SetRelative();

                                NetTool.transform.DOLocalMoveX(650f, 0.5f).OnComplete(() =>
                                {
                                    Destroy(NetTool.gameObject);
                                });
                            }).SetDelay(1f);
                        
                        SetToolDone("FireTool", true);
                    }
                });
            });
        }
        //味蕾食物
        public void OnTool3FoodHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            
        }

        public void OnTool3FoodClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<FoodPopup>("FoodPopup", tool.transform);
    
            

        }

        public void OnFoodFinish(bool isFinish)
        {
            // Success marks FoodTool done and shows display 0 on every bowl slot. Otherwise the
            // tool is made clickable again so the popup can be reopened.
            UIToolCompleteCheck uiCheck = allToolsDic["FoodTool"].GetComponent<UIToolCompleteCheck>();
            if (isFinish)
            {
                SetToolDone("FoodTool", true);
                for (int i = 0; i < bowlSlots.Length; i++)
                {
                    bowlSlots[i].displayIndex = 0;
                }
            }
            else
            {
                uiCheck.SetTouchEnable(true);
                uiCheck.clickTool = true;
            }
        }

        //味蕾水果
        public void OnTool4FruitHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            
        }

        public void OnTool4FruitClick(CollisionTriggerTool tool)
        {
            
            LevelPageManager.Instance.uiController.ShowSecondPopup<FruitPopup>("FruitPopup", tool.transform);


        }
        
        public void OnFruitFinish(bool isFinish)
        {
            UIToolCompleteCheck uiCheck = allToolsDic["FruitTool"].GetComponent<UIToolCompleteCheck>();
            if (isFinish)
            {
                // FruitTool counts as done only after the eat fruit animation finishes, then the
                // armature returns to standby.
                AudioManager.Instance.PlaySoundEffect("bite", 1, 2.9f);
                mainArmature.PlayAnimation("eat fruit", () =>
                {
                    SetToolDone("FruitTool", true);
                    mainArmature.PlayAnimation("standby");
                });
            }
            else
            {
                uiCheck.SetTouchEnable(true);
                uiCheck.clickTool = true;
            }
        }
        
        //弹奏吉他
        public void OnTool5GuitarHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
        }

        public void OnTool5GuitarClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.ShowSecondPopup<GuitarPopup>("GuitarPopup", tool.transform);
        }

        public void OnGuitarFinish(bool isFinish)
        {
	        // Only a finished guitar popup has an effect here. All tools lock, the guitar track
	        // loops with the music particles and the guitar animation plays. After 5 s the track
	        // stops and GuitarTool is marked done.
	        if (isFinish)
	        {
		        LockAllTool();
		        AudioManager.Instance.PlayMusic("LV5/guitar",1,true);
		        musicParticle.Play();
		        StartCoroutine(DelayCallBack(5, () =>
		        {
			        AudioManager.Instance.StopMusicByPath("LV5/guitar");
			        SetToolDone("GuitarTool", true);
		        }));

		        mainArmature.PlayAnimation("guitar");
	        }
        }

        protected override void OnAllToolsDone()
        {
            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(bg.transform.position);
            // The coroutine's 0.7 s wait lets the bars hide before the container is swapped for
            // the finish story.
            StartCoroutine(StartFinishStory());
            
        }

        IEnumerator StartFinishStory()
        {
            LevelPageManager.Instance.uiController.HideFirstBar();
            baseUIController.HideBookBtn();
            yield return new WaitForSeconds(0.7f);
            
            // The play container is hidden, and the finish story is enabled and set to unit scale
            // before it starts. The game ends when that story raises OnStoryEnd.
            container.gameObject.SetActive(false);
            finishStory.enabled = true;
            finishStory.transform.localScale = Vector3.one;
            finishStory.StartStory();
            finishStory.OnStoryEnd += OnGameDone;
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
           
        }
    }
}
