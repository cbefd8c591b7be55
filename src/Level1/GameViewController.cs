/*
 * Runs the playable part of Level 1: the opening story, a search for three grass patches, five
 * tools used in a fixed chain, and the closing story. ShowStory plays the start story and makes
 * the grass touchable at its "6_1" animation; touching all three moves the dialogue on. Each
 * tool's hover callback moves the tool onto its target collider and plays its effect. Click
 * callbacks open popups, and ContainerFinish, MadicineFinish and WaterFinish take a success flag
 * for the basket, medicine and water tools. Finishing a tool calls SetToolDone and moves the hand
 * hint to the next tool, in the order basket, scissors, arrows, medicine, water; OnAllToolsDone
 * then plays the finish story, whose end calls OnGameDone.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Bone2D;
using DG.Tweening;
using System;

namespace Level1
{
    public class GameViewController : BaseGameViewController
    {
        public LevelStartStory startStory; // 关卡开场话剧
        public LevelFinishStory finishStory;
        public Transform Pos;

        public ParticleSystem BigParticle;
        public ParticleSystem findPeacockParticle;

        /// <summary>
        /// Exactly three entries are expected, because InitGrassTouch indexes 0 to 2 and
        /// OnGressTouch ends the search when its counter reaches 3.
        /// </summary>
        public SpriteTouch[] GrassTouchs = new SpriteTouch[3];

        public Sprite MadicineSprite;
        public Sprite WaterSprite;

        /// <summary>
        /// Counts grass patches already touched; a patch counts once because OnGressTouch disables
        /// its touch.
        /// </summary>
        private int grassNum = 0;

        /// <summary>
        /// Set by ArrowFinish; once true, clicking the arrow tool no longer re-arms the arrows.
        /// </summary>
        private bool isArrowFinish = false;
        /// <summary>
        /// Arrows that have flown off so far, compared with arrows.Length to detect the end of the
        /// arrow step.
        /// </summary>
        private int arrowNum = 0;

        /// <summary>
        /// Replaced in Awake by every SpriteDrag under mainArmature, so its length is the number of
        /// arrows in the scene, not the four allocated here.
        /// </summary>
        private SpriteDrag[] arrows = new SpriteDrag[4];

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }


        /// <summary>
        /// Collects the arrows before Start runs; mainArmature must already be set when Awake runs.
        /// </summary>
        private void Awake()
        {
            //初始化箭头
            arrows = mainArmature.transform.GetComponentsInChildren<SpriteDrag>();
        }


        protected override void Start()
        {
            base.Start();
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                OnAllToolsDone();
            }
        }
        //------------------------开场------------------------------------------
        public void ShowStory(Action callBack)
        {
            // Starts the opening story with the rope sound and story music; the callback runs only
            // when the story ends, after the story music and the water track are stopped, and only
            // then is the game music started.
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            AudioManager.Instance.PlayMusic("BGM/LV1story1");
            startStory.StartStory();
            startStory.OnStoryEnd += () =>
            {
                AudioManager.Instance.StopMusicByPath("BGM/LV1story1");
                AudioManager.Instance.StopMusicByPath("water");
                callBack();
                PlayBgMusicGently("BGM/LV1_game", true);
            };
            // Story animations trigger side effects by name: "4-1" starts the water track and
            // "6_1" makes the grass patches touchable; the dialogue moves on from there when
            // OnGressTouch calls StartNextDialogue.
            startStory.OnPlayAnimationCallBack += (role, animation) =>
            {
                if (animation.Equals("4-1"))
                {
                    AudioManager.Instance.PlayMusic("water", 0.3f, true, false);
                }
                if (animation.Equals("6_1"))
                {
                    InitGrassTouch();
                }
            };
        }

        public void StartGame()
        {
        }


        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        /// <summary>
        /// Scales the container to 1.5 and shifts it within 0.4 s; unlike ZoomInHead, the
        /// background is left as is.
        /// </summary>
        public void ZoomInBody()
        {
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f), 0.4f).SetEase(Ease.OutQuart);
        }
        /// <summary>
        /// Container and background tween together over 2 s; the callback hangs on the container's
        /// move, which shares that duration, so it fires when the whole zoom ends.
        /// </summary>
        public void ZoomInHead(Action callback = null)
        {
            float dur = 2;
            Ease ease = Ease.OutQuad;
            container.DOScale(1.3f, dur).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f, -0.5f), dur).SetEase(ease).OnComplete(() =>
            {
                if (callback != null)
                    callback();
            });

            bg.DOScale(1.2f, dur).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f), dur).SetEase(ease);
        }


        /// <summary>
        /// Returns container and background to unit scale and the origin over 1.2 s, undoing either
        /// zoom-in; the callback follows the container's move.
        /// </summary>
        public void ZoomOut(Action callback = null)
        {
            float dur = 1.2f;
            Ease ease = Ease.OutQuad;
            container.DOScale(Vector3.one, dur).SetEase(ease);
            container.DOLocalMove(Vector3.zero, dur).SetEase(ease).OnComplete(() =>
            {
                if (callback != null)
                    callback();
            });
            bg.DOScale(Vector3.one, dur).SetEase(ease);
            bg.DOLocalMove(Vector3.zero, dur).SetEase(ease);
        }

        private void ShowMainArmature(Action callback)
        {
        }

        /// <summary>
        /// 初始化弹药盒上的草
        /// </summary>
        private void InitGrassTouch()
        {
            // Each patch gets touch switched on and its "hand" hint child shown, which
            // OnGressTouch hides again.
            for (int i = 0; i < 3; i++)
            {
                GrassTouchs[i].touchEnable = true;
                GrassTouchs[i].transform.Find("hand").gameObject.SetActive(true);
            }
        }

        public void OnGressTouch(SpriteTouch touch)
        {
            // Hides the grass slot by setting its colour to clear, then disables the touch so a
            // second tap on the same patch cannot raise grassNum again.
            CommonToolLogicManager.Instance.HandleSlotAlphaChange(touch.GetComponentInParent<Slot>(), Color.clear);
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(touch.transform.position);
            touch.transform.Find("hand").gameObject.SetActive(false);
            touch.touchEnable = false;
            LevelPageManager.Instance.uiController.HideHandClickTip();
            grassNum++;
            // Third patch found: flash the peacock particles for 0.7 s, resume the start story,
            // and replace the story and water tracks with the peacock music.
            if (grassNum >= 3)
            {
                AudioManager.Instance.PlaySoundEffect("shinning");
                findPeacockParticle.Play();
                StartCoroutine(DelayCallBack(0.7f, () =>
                {
                    findPeacockParticle.Stop();
                }));
                startStory.StartNextDialogue();
                PlayBgMusicGently("BGM/LV1_story1_peacock", true);
                AudioManager.Instance.StopMusicByPath("water");
                AudioManager.Instance.StopMusicByPath("BGM/LV1story1");
            }
        }

        /// <summary>
        /// 第一个工具 - 竹篓 鼠标悬停
        /// </summary>
        /// <param name="tool"></param>
        public void OnTool1BasketHover(CollisionTriggerTool tool)
        {
            // Hover only hides the target's Arrow hint; the basket's work is done through its
            // popup.
            var target = tool.currentCollider.transform;
            target.Find("Arrow").gameObject.SetActive(false);
        }

        /// <summary>
        /// 第一个工具 - 点击竹篓
        /// </summary>
        /// <param name="tool"></param>
        public void OnTool1BasketClick(CollisionTriggerTool tool)
        {
            // Opens the container popup anchored at the tool, plays a voice line and clears the
            // drag hint.
            LevelPageManager.Instance.uiController.ShowSecondPopup<ContainerController>("ContainerPopup", tool.transform);
            AudioManager.Instance.PlaySoundEffect("Vo/9");
            LevelPageManager.Instance.uiController.HideHandTip();
        }

        public void ContainerFinish(bool isFinish)
        {
            // Success marks the basket done and points the hand hint at the scissors; a false
            // result leaves everything as it is.
            if (isFinish)
            {
                LevelPageManager.Instance.uiController.ShowHandClickTip(allToolsDic["ScissorlTool"].transform.position);
                SetToolDone("BasketTool", true);
            }
            else
            {
            }
        }

        /// <summary>
        /// 第二个工具 - 剪刀 鼠标悬停
        /// </summary>
        /// <param name="tool"></param>
        public void OnTool2ScissorlHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            // Dragging is switched back on through the drager's OnTweenOverAction event.
            tool.drager.OnTweenOverAction += (obj =>
            {
                tool.SetDragEnable(true);
            });
            // Once the scissors reach the rope, two cutting sounds and the "work" animation play,
            // and the cut itself happens 1 s later.
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                AudioManager.Instance.PlaySoundEffect("LV1/scissor", 1, 0.2f);
                AudioManager.Instance.PlaySoundEffect("LV1/scissor", 1, 0.58f);
                tool.GetComponentInChildren<Armature>().PlayAnimation("work");
                StartCoroutine(DelayCallBack(1f, () =>
                {
                    tool.drager.BackPosition();
                    // The rope is the hovered collider's parent; turning on physics for its pieces
                    // "1" and "2" lets them fall, and they are destroyed 2 s later.
                    var rope = currentTarget.parent;
                    rope.Find("shadow").GetComponent<SpriteRenderer>().DOFade(0, 0.3f);
                    rope.Find("1").GetComponent<Rigidbody2D>().simulated = true;
                    rope.Find("2").GetComponent<Rigidbody2D>().simulated = true;
                    LevelPageManager.Instance.PlayQuanpingsmallParticleAt(rope.position);
                    PlayBigParticle(rope.position, false);

                    StartCoroutine(DelayCallBack(2f, () =>
                    {
                        Destroy(rope.Find("1").gameObject);
                        Destroy(rope.Find("2").gameObject);
                    }));

                    // The tool is marked done and the hint moved to the arrow tool only after the
                    // collider has been removed.
                    tool.RemoveCurrentCollider(() =>
                    {
                        LevelPageManager.Instance.uiController.ShowHandClickTip(allToolsDic["ArrowTool"].transform.position);
                        SetToolDone("ScissorlTool", true);
                    }, true);
                }));
            });
        }

        /// <summary>
        /// 第三个工具 - 箭 鼠标悬停
        /// </summary>
        /// <param name="tool"></param>
        public void OnTool3ArrowHover(CollisionTriggerTool tool)
        {
        }


        /// <summary>
        /// 第三个工具 - 箭 鼠标点击
        /// </summary>
        /// <param name="tool"></param>
        public void OnTool3ArrowClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.HideHandClickTip();
            LevelPageManager.Instance.uiController.HideHandTip();
            // Arrows are re-armed only until the last one has flown; after ArrowFinish a click
            // only clears the hints.
            if (!isArrowFinish)
            {
                InitArrow();
            }
        }

        public void OnArrowTake(GameObject tool)
        {
            // Integer Random.Range excludes the maximum, so index is 1 or 2; either animation is
            // followed by animation 3.
            int index = UnityEngine.Random.Range(1, 3);
            mainArmature.PlayAnimationByIndex(index, () =>
            {
                //播放一个过度动画
                mainArmature.PlayAnimationByIndex(3);
            });
            AudioManager.Instance.PlaySoundEffect("LV1/arrow_out");
        }

        public void OnArrowDrop(GameObject tool)
        {
            //飞出去了
            tool.GetComponent<SpriteDrag>().PauseDragState();
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(tool.transform.position);
            PlayBigParticle(tool.transform.position, false);
            //箭矢飞出
            tool.transform.DOMoveX(6, 0.5f).SetRelative().OnComplete(() =>
            {
                Destroy(tool.gameObject);
            });
            // Counted as soon as the drop starts, not when the flight ends; the arrow is destroyed
            // after moving 6 units right in 0.5 s, and from then on its entry in arrows compares
            // equal to null.
            arrowNum++;
            // With four arrows, the fourth drop makes arrowNum 4 and ends the arrow step.
            if (arrowNum >= arrows.Length)
            {
                ArrowFinish();
            }
        }

        private void InitArrow()
        {
            for (int i = 0; i < arrows.Length; i++)
            {
                // Arrows already dropped are destroyed.
                if (arrows[i] == null)
                    continue;
                arrows[i].GetComponent<CapsuleCollider2D>().enabled = true;
                arrows[i].transform.Find("Arrow").gameObject.SetActive(true);
            }
        }

        private void ArrowFinish()
        {
            // The flag is set before the hint moves to the medicine tool, so later clicks on the
            // arrow tool skip InitArrow.
            isArrowFinish = true;
            LevelPageManager.Instance.uiController.ShowHandClickTip(allToolsDic["MedicineTool"].transform.position);
            SetToolDone("ArrowTool", true);
        }

        /// <summary>
        /// 第四个工具 - 草药 鼠标悬停
        /// </summary>
        /// <param name="tool"></param>
        public void OnTool4MedicineHover(CollisionTriggerTool tool)
        {
            // Uses the same move-to-target pattern as the scissors; on arrival the tool returns
            // and the parent sprite fades in over 0.3 s before the scar is treated.
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += (obj =>
            {
                tool.SetDragEnable(true);
            });
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                AudioManager.Instance.PlaySoundEffect("LV1/herbs_caring");
                tool.drager.BackPosition();
                currentTarget.GetComponentInParent<SpriteRenderer>().DOFade(1, duration: 0.3f).OnComplete(() =>
                {
                    // Each scar slot ending in _2 has a partner ending in _1: scar5_2, scar3_2 and
                    // scar2_2 map to scar5_1, scar3_1 and scar2_1, and both slots of the pair are
                    // hidden.
                    Slot scar = currentTarget.GetComponentInParent<Slot>();
                    string tarName = string.Empty;
                    if (scar.name.Equals("scar5_2"))
                    {
                        tarName = "scar5_1";
                    }
                    else if (scar.name.Equals("scar3_2"))
                    {
                        tarName = "scar3_1";
                    }
                    else if (scar.name.Equals("scar2_2"))
                    {
                        tarName = "scar2_1";
                    }
                    Slot medSlot = mainArmature.transform.Find(string.Format("slots/{0}", tarName)).GetComponent<Slot>();
                    CommonToolLogicManager.Instance.HandleSlotAlphaChange(scar, Color.clear);
                    if (medSlot != null)
                    {
                        CommonToolLogicManager.Instance.HandleSlotAlphaChange(medSlot, Color.clear);
                    }
                    // The sprite that faded in earlier now fades out over 1.5 s while particles
                    // play at the scar.
                    currentTarget.GetComponentInParent<SpriteRenderer>().DOFade(0, duration: 1.5f);
                    LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position);
                    PlayBigParticle(currentTarget.position, false);
                    // Removing the collider completes the medicine step, marks it done and moves
                    // the hint to the water tool.
                    tool.RemoveCurrentCollider(() =>
                    {
                        LevelPageManager.Instance.uiController.ShowHandClickTip(allToolsDic["WaterTool"].transform.position);
                        SetToolDone("MedicineTool", true);
                    }, true);
                });
            });
        }

        /// <summary>
        /// 第四个工具 - 草药 鼠标点击
        /// </summary>
        /// <param name="tool"></param>
        public void OnTool4MedicineClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.HideHandClickTip();
            LevelPageManager.Instance.uiController.HideHandTip();
            LevelPageManager.Instance.uiController.ShowSecondPopup<MadicineController>("MadicinePopup", tool.transform);
        }

        public void MadicineFinish(bool isFinish)
        {
            // Touch is turned off first so the tool cannot be used while the result is applied.
            var tool = allToolsDic["MedicineTool"].GetComponent<UIToolCompleteCheck>();
            tool.SetTouchEnable(false);
            // Success swaps in the medicine sprite and turns the click tool into a drag tool:
            // after 0.2 s the drag hint runs from the tool to its first collider, and after
            // another 0.2 s touch returns. A false result re-enables touch at once and keeps
            // clickTool true.
            if (isFinish)
            {
                tool.clickTool = false;
                Image img = tool.GetComponent<Image>();
                img.sprite = MadicineSprite;
                StartCoroutine(DelayCallBack(0.2f, () =>
                {
                    tool.clickTool = false;
                    LevelPageManager.Instance.uiController.ShowHandTip(tool.transform.position, tool.GetComponent<CollisionTriggerTool>().colliders[0].transform.position);
                    StartCoroutine(DelayCallBack(0.2f, () =>
                    {
                        tool.SetTouchEnable(true);
                    }));
                }));
            }
            else
            {
                tool.SetTouchEnable(true);
                tool.clickTool = true;
            }
        }

        /// <summary>
        /// 第五个工具 - 水 鼠标悬停
        /// </summary>
        /// <param name="tool"></param>
        public void OnTool5WaterHover(CollisionTriggerTool tool)
        {
            // On arrival the tool tips 30 degrees, tips back and returns, while the character
            // plays "drink"; the end of that animation completes the water step.
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                AudioManager.Instance.PlaySoundEffect("LV1/drink");
                tool.transform.DOLocalRotate(new Vector3(0, 0, -30), 1).SetRelative().OnComplete(() =>
                {
                    tool.transform.DOLocalRotate(new Vector3(0, 0, 30), 1).SetRelative().OnComplete(() =>
                    {
                        tool.drager.BackPosition();
                    });
                });
                mainArmature.PlayAnimation("drink", () =>
                {
                    //所有的工具完成了
                    SetToolDone("WaterTool", false, true, 0f, true);
                    AudioManager.Instance.PlaySoundEffect("Vo/12");
                    LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position);
                    mainArmature.PlayAnimation("standby2");
                });
            });
        }

        /// <summary>
        /// 第五个工具 - 水 鼠标点击
        /// </summary>
        /// <param name="tool"></param>
        public void OnTool5WaterClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.HideHandClickTip();
            LevelPageManager.Instance.uiController.HideHandTip();
            LevelPageManager.Instance.uiController.ShowSecondPopup<WaterController>("WaterPopup", tool.transform);
        }

        public void WaterFinish(bool isFinish)
        {
            // Mirrors MadicineFinish with the water sprite, except that clickTool is cleared only
            // inside the first 0.2 s delay.
            var tool = allToolsDic["WaterTool"].GetComponent<UIToolCompleteCheck>();
            tool.SetTouchEnable(false);
            if (isFinish)
            {
                Image img = tool.GetComponent<Image>();
                img.sprite = WaterSprite;
                StartCoroutine(DelayCallBack(0.2f, () =>
                {
                    tool.clickTool = false;
                    LevelPageManager.Instance.uiController.ShowHandTip(tool.transform.position, tool.GetComponent<CollisionTriggerTool>().colliders[0].transform.position);
                    StartCoroutine(DelayCallBack(0.2f, () =>
                    {
                        tool.SetTouchEnable(true);
                    }));
                }));
            }
            else
            {
                tool.SetTouchEnable(true);
                tool.clickTool = true;
            }
        }

        public void PlayBigParticle(Vector3 position, bool playSound = false)
        {
        }

        private void ShowToolTip(string name)
        {
            // Shows the drag hint from the named tool to its first collider; this needs an
            // allToolsDic entry with a CollisionTriggerTool and at least one collider.
            CollisionTriggerTool tool = allToolsDic[name].GetComponent<CollisionTriggerTool>();
            LevelPageManager.Instance.uiController.ShowHandTip(tool.transform.position, tool.colliders[0].transform.position);
        }

        protected override void OnAllToolsDone()
        {
            //这里播放过关和结束的小人
            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(container.transform.position);
            // The finish sequence runs as a coroutine so it can wait before the story starts.
            StartCoroutine(StartFinishStory());
        }

        IEnumerator StartFinishStory()
        {
            LevelPageManager.Instance.uiController.HideFirstBar();
            baseUIController.HideBookBtn();
            // The UI bars are hidden first, then 2.5 s pass before the closing music and story
            // start.
            yield return new WaitForSeconds(2.5f);
            PlayBgMusicGently("BGM/LV2_story_game", true);
            // The finish story is enabled and set to unit scale before StartStory, and OnGameDone
            // is attached to its end.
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
