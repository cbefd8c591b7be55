/*
 * Drives the level's scene. It plays the opening story, offers camera zoom helpers, and reacts to
 * tool events by animating steps, opening popups and marking tools done through SetToolDone. Popup
 * results come back through the On...Finish methods, which either mark the tool done or switch it
 * out of click mode. Pouring water on both targets sets finish1 and finish2, and only when both
 * are true does MoveTipTool bring TipTool3 in. OnTool3TipClick starts the TipTool1 then TipTool2
 * drag chain, and OnAllToolsDone plays a big particle and starts the finish story, whose end calls
 * OnGameDone.
 */
using System;
using System.Collections;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Level3
{
    public class GameViewController : BaseGameViewController
    {
        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;

        public SpriteDrag TipTool1;
        public SpriteDrag TipTool2;
        public CollisionTriggerTool TipTool3;

        public ParticleSystem heart;

        public Sprite MadicineSprite;

        /// <summary>
        /// Guards OnTool3TipClick so the drag chain starts only once.
        /// </summary>
        bool tipFinish;



        /// <summary>
        /// finish1 is set by the drink at waterTarget2 and finish2 by the pour at the other target.
        /// Both must be true before MoveTipTool runs.
        /// </summary>
        bool finish1, finish2;

        /// <summary>
        /// callBack runs when the start story raises OnStoryEnd.
        /// </summary>
        public void ShowStory(Action callBack)
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            startStory.StartStory();
            startStory.OnStoryEnd += () =>
            {
                callBack.Invoke();
            };
        }

        private void Awake()
        {
        }

        protected override void Start()
        {
            base.Start();
        }


        void Update()
        {
            // Pressing A runs OnAllToolsDone at once, skipping every tool step.
            if (Input.GetKeyDown(KeyCode.A))
            {
                OnAllToolsDone();
            }
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();   
        }

        /// <summary>
        /// Scales the container to 1.5 and shifts it over 0.4 s; the background is left as it is.
        /// </summary>
        public void ZoomInBody()
        {
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutQuart);
        }
        /// <summary>
        /// Container and background tween together for 2 s. The background zooms less (1.2 against
        /// 1.3) and moves up while the container moves down. callback, if given, runs when the
        /// container move ends.
        /// </summary>
        public void ZoomInHead(Action callback = null)
        {
            float time = 2f;
            var ease = Ease.OutQuad;
            container.DOScale(1.3f, time).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), time).SetEase(ease).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback.Invoke();
                }
            });

            bg.DOScale(1.2f, time).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f), time).SetEase(ease);
        }
        /// <summary>
        /// Returns container and background to scale 1 and the origin over 1.2 s, undoing either
        /// zoom.
        /// </summary>
        public void ZoomOut(Action callback = null)
        {
            float time = 1.2f;
            var ease = Ease.OutQuad;
            container.DOScale(1, time).SetEase(ease);
            container.DOLocalMove(Vector3.zero, time).SetEase(ease).OnComplete(() =>
            {
                if (callback != null)
                {
                    callback.Invoke();
                }
            });

            bg.DOScale(1, time).SetEase(ease);
            bg.DOLocalMove(Vector3.zero, time).SetEase(ease);
        }

        void ShowMainArmature()
        {
        }

        //tool1

        public void OnTool1SickleHover(CollisionTriggerTool tool)
        {
        }

        public void OnTool1SickleClick(CollisionTriggerTool tool)
        {
            // Hints are hidden before the sickle popup opens; its result arrives in
            // OnSickleFinish.
            LevelPageManager.Instance.uiController.HideHandClickTip();
            LevelPageManager.Instance.uiController.HideHandTip();
            LevelPageManager.Instance.uiController.ShowSecondPopup<SicklePopup>("SicklePopup", tool.transform);
        }

        public void OnSickleFinish(bool isFinish)
        {
            // Only success marks SickleTool done; failure leaves the tool as it was.
            if (isFinish)
            {
                SetToolDone("SickleTool", true);
            }
            else
            {
            }
        }


        //tool2

        public void OnTool2MadicineHover(CollisionTriggerTool tool)
        {
            // Captured before the collider is removed at the end of the sequence.
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);

            // Each hover adds a handler that turns dragging back on when the drag tween ends.
            tool.drager.OnTweenOverAction += (obj) =>
            {
                tool.SetDragEnable(true);
            };

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                AudioManager.Instance.PlaySoundEffect("drop");
                // The tool is sent back at once while the medicine effect plays on the target.
                tool.drager.BackPosition();
                var madicineSp = currentTarget.GetComponentInParent<SpriteRenderer>();
                // The medicine sprite fades in over 0.3 s. Then the slot clears, the sprite fades
                // out over 1.5 s and a particle plays. The tool is marked done only after its
                // current collider is removed.
                madicineSp.DOFade(1, 0.3f).OnComplete(() =>
                {
                    var slot = currentTarget.GetComponentInParent<Slot>();
                    CommonToolLogicManager.Instance.HandleSlotAlphaChange(slot, Color.clear, 0.3f);

                    madicineSp.DOFade(0, 1.5f);
                    LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position);
                    tool.RemoveCurrentCollider(() =>
                    {
                        SetToolDone("MadicineTool", true);
                    });
                });
            }, duration: 0.2f);
        }



        public void OnTool2MadicineClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.HideHandClickTip();
            LevelPageManager.Instance.uiController.HideHandTip();
            // Opens the "MadicinePopup2" popup; its result arrives in OnMadicineFinish.
            LevelPageManager.Instance.uiController.ShowSecondPopup<MadicineController2>("MadicinePopup2", tool.transform);
        }

        public void OnMadicineFinish(bool isFinish)
        {
            var tool = allToolsDic["MadicineTool"].GetComponent<UIToolCompleteCheck>();
            // Touch stays off until the delays below end, so the tool is not usable while it
            // changes mode.
            tool.SetTouchEnable(false);
            
            if (isFinish)
            {
                // Success: after 0.2 s clickTool is cleared, the image takes MadicineSprite and a
                // hint points from the tool to its first collider. Touch returns 0.2 s later, 0.4
                // s after the result.
                StartCoroutine(DelayCallBack(0.2f, () =>
                {
                    tool.clickTool = false;
                    var img = tool.GetComponent<Image>();
                    img.sprite = MadicineSprite;

                    LevelPageManager.Instance.uiController.ShowHandTip(tool.transform.position, tool.GetComponent<CollisionTriggerTool>().colliders[0].transform.position);

                    StartCoroutine(DelayCallBack(0.2f, () =>
                    {
                        tool.SetTouchEnable(true);
                    }));
                }));
            }
            else
            {
                // Failure: touch returns at once with clickTool set back to true.
                tool.SetTouchEnable(true);
                tool.clickTool = true;
            }
        }

        public void OnTool3TipHover(CollisionTriggerTool tool)
        {
        }

        public void OnTool3TipClick(CollisionTriggerTool tool)
        {
            // Only the first click gets past this guard.
            if (tipFinish)
                return;
                
            tipFinish = true;
            LevelPageManager.Instance.uiController.HideHandClickTip();
            LevelPageManager.Instance.uiController.HideHandTip();
            // The chain starts with TipTool1, and OnTipToolHover1 then enables TipTool2.
            EnableSpriteDragTool(TipTool1);
        }

        public void OnTipPick()
        {
            // Plays a sound only.
            AudioManager.Instance.PlaySoundEffect("tear");
        }

        public void OnTipToolHover1(GameObject tool, GameObject target)
        {
            target.transform.Find("Arrow").gameObject.SetActive(false);

            var slot = target.GetComponentInParent<Slot>();
            slot.displayIndex = 0;

            // The dragged tool is destroyed as soon as it reaches its target, then a particle
            // plays there.
            Destroy(tool.gameObject);
            
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(target.transform.position);

            EnableSpriteDragTool(TipTool2);
        }

        public void OnTipToolHover2(GameObject tool, GameObject target)
        {
            target.transform.Find("Arrow").gameObject.SetActive(false);
            // Looks up the "Tool" image beside the target and fades it to opaque over 0.3 s.
            var alphaCover = target.transform.parent.Find("Tool").GetComponent<Image>();
            alphaCover.DOFade(1, 0.3f);

            Destroy(tool.gameObject);

            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(target.transform.position);

            // Marks TipTool done, the last step of the tip chain.
            SetToolDone("TipTool");
        }

        private void EnableSpriteDragTool(SpriteDrag tool)
        {
            // Turning the collider on lets the tool be picked up. The arrow and a hand hint toward
            // the first specified target show where it goes, so specifiedTargets needs at least
            // one entry.
            tool.GetComponent<PolygonCollider2D>().enabled = true;
            tool.transform.Find("Arrow").gameObject.SetActive(true);
            var target = tool.GetComponent<SpriteDragHoverListener>().specifiedTargets[0].transform;
            LevelPageManager.Instance.uiController.ShowHandTip(tool.transform.position, target.position);
        }

        public void OnTool4WaterHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);

            // When the drag tween ends, a hint is shown for every collider slot that is still
            // non-null, and dragging is turned back on.
            tool.drager.OnTweenOverAction += (obj) =>
            {
                for (int i = 0; i < tool.colliders.Length; i++)
                {
                    if (tool.colliders[i] != null)
                        LevelPageManager.Instance.uiController.ShowHandTip(tool.transform.position, tool.colliders[i].transform.position);
                }

                tool.SetDragEnable(true);
            };

           
            // The tool moves to a point 0.54 units above the target in 0.2 s, and then the tilt
            // and the target branch below start together.
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                // Tilts to -20 degrees in 0.5 s and pours for 1 s, then plays a particle, sends
                // the tool back and removes the current collider.
                tool.transform.DOLocalRotate(new Vector3(0, 0, -20), 0.5f).OnComplete(() =>
                {
                    var water = tool.GetComponentInChildren<ParticleSystem>();
                    water.Play();

                    StartCoroutine(DelayCallBack(1f, () =>
                    {
                        water.Stop();

                        LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position);
                        tool.drager.BackPosition();

                        tool.RemoveCurrentCollider(() => { });
                    }));
                   
                });
                // waterTarget2 plays the drink animation and sets finish1 when it ends. Any other
                // target fades its parent image in and sets finish2 1.5 s later.
                if (currentTarget.name.Equals("waterTarget2"))
                {
                    AudioManager.Instance.PlaySoundEffect("LV1/drink");
                    mainArmature.PlayAnimation("drink", () =>
                    {
                        mainArmature.PlayAnimation("standby");
                        finish1 = true;
                        // Whichever flag is set second finds both true and calls MoveTipTool.
                        if (finish1 && finish2)
                        {
                            MoveTipTool();
                        }
                    });
                }
                else
                {
                    AudioManager.Instance.PlaySoundEffect("water_pour",1,0.8f);
                    currentTarget.GetComponentInParent<Image>().DOFade(1, 0.3f).OnComplete(() =>
                    {
                        StartCoroutine(DelayCallBack(1.5f, () =>
                        {
                            finish2 = true;
                            if (finish1 && finish2)
                            {
                                MoveTipTool();
                            }
                        }));
                    });
                }
            }, duration: 0.2f, offset: new Vector3(0, 0.54f, 0));
        }

        void MoveTipTool()
        {
            // Slides TipTool3 to anchored position (70, 0) in 0.5 s and pulses its scale to 1.2
            // and back in 0.6 s. It then plays a particle, turns on touch and hints toward its
            // first collider, 1.1 s in all.
            TipTool3.GetComponent<RectTransform>().DOAnchorPos(new Vector3(70, 0, 0), 0.5f).OnComplete(() =>
            {
                TipTool3.transform.DOScale(Vector3.one * 1.2f, 0.3f).OnComplete(() =>
                {
                    TipTool3.transform.DOScale(Vector3.one, 0.3f).OnComplete(() =>
                    {
                        LevelPageManager.Instance.PlayQuanpingRandomSmallParticleAt(TipTool3.transform.position);
                        var target = TipTool3.colliders[0].transform;
                        TipTool3.GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
                        LevelPageManager.Instance.uiController.ShowHandTip(TipTool3.transform.position, target.position);
                    });
                });
            });
        }


        public void OnTool4WaterClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.HideHandClickTip();
            LevelPageManager.Instance.uiController.HideHandTip();
            // Opens the "CupPopup" popup as a WaterController; its result arrives in
            // OnWaterFinish.
            LevelPageManager.Instance.uiController.ShowSecondPopup<WaterController>("CupPopup", tool.transform);
        }

        public void OnWaterFinish(bool isFinish)
        {
            UIToolCompleteCheck tool = allToolsDic["WaterTool"].GetComponent<UIToolCompleteCheck>();
            // As for the medicine, touch stays off through the delays. On success, the "Tool"
            // child is shown and a hint is added.
            tool.SetTouchEnable(false);

            if (isFinish)
            {
                tool.transform.Find("Tool").gameObject.SetActive(true);

                // Touch comes back 0.4 s after the result, after clickTool is cleared and the hint
                // shows.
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
                // Failure: touch returns at once and clickTool is set back to true.
                tool.SetTouchEnable(true);
                tool.clickTool = true;
            }
        }




        public void OnTipToolHover3(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            // After the slot is erased, the tool is destroyed and WaterTool is marked done.
            CommonToolLogicManager.Instance.HandleEraseSlot(tool, () =>
            {
                Destroy(tool.gameObject);
                SetToolDone("WaterTool");
            });
        }

        public void OnTool5HouseHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            // Only the arrow is hidden on hover; this step completes through the popup.
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            
        }

        public void OnTool5HouseClick(CollisionTriggerTool tool)
        {
            LevelPageManager.Instance.uiController.HideHandClickTip();
            LevelPageManager.Instance.uiController.HideHandTip();
            // Opens "HorsePopup"; its result arrives in OnHouseFinish.
            LevelPageManager.Instance.uiController.ShowSecondPopup<HorsePopup>("HorsePopup", tool.transform);
        }

        public void OnHouseFinish(bool isFinish)
        {
            // Only success marks HouseTool done.
            if (isFinish)
            {
                SetToolDone("HouseTool");
            }
            else
            {
            }
        }




        public void AllToolsDone()
        {
        }

        protected override void OnAllToolsDone()
        {
            // A big particle plays at the background before the finish story starts.
            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(bg.transform.position);

            StartCoroutine(StartFinishStory());
        }


        IEnumerator StartFinishStory()
        {
            // Hides the first bar and the book button and waits 0.7 s. It then turns on the finish
            // story, sets its scale to one and starts it.
            LevelPageManager.Instance.uiController.HideFirstBar();
            
            baseUIController.HideBookBtn();
            yield return new WaitForSeconds(0.7f);
            finishStory.enabled = true;
            finishStory.transform.localScale = Vector3.one;
            finishStory.StartStory();




            // OnGameDone runs when the finish story ends, and the heart particle plays whenever
            // animation "47" is played.
            finishStory.OnStoryEnd += OnGameDone;
            finishStory.OnPlayAnimationCallBack += (role, animation) =>
            {
                if (animation.Equals("47"))
                {
                    heart.Play();
                }
            };
        }

        protected override void OnGameDone()
        {
            base.OnGameDone();
        }
    }
}
