/*
 * Runs the level as a chain of steps, each unlocked from the tween or animation callback of the
 * one before. When the start story ends, the paint bottle becomes tappable. Tapping it opens the
 * painting and slides in the pen, and finishing the pen raises bottomUI. A chosen colour then
 * tints matching slots in three armatures until PaintFinish saves the colours to PlayerPrefs.
 * After that, ShowTool offers the paint, frame, nail and hammer tools one at a time. Dragging the
 * shrunken frame onto the wall starts the finish story, whose end calls OnGameDone.
 */
using Bone2D;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Level4
{
    public class GameViewController : BaseGameViewController
    {
        [Space]
        public LevelStartStory startStory;

        public LevelFinishStory finishStory;

        public RectTransform bottomUI;

        public RectTransform btnHome;
        public RectTransform btnStore;
        public RectTransform btnMoregame;

        public SpriteTouch FinishPaintTouch;

        public SpriteTouch NailTouch;
        public Transform nailTrans;
        public Transform paintFrame;

        public ScribbleTool PenTool;

        public CollisionTriggerTool PaintTool;
        public CollisionTriggerTool FrameTool;
        public CollisionTriggerTool NailTool;
        public CollisionTriggerTool HammerTool;

        public SpriteDrag PaintDragTool;

        // 替换的绳子工具
        public RenderTexturePainter line;

        /// <summary>
        /// Swatch colours, picked by a swatch's position among its siblings in OnChangeColor; with
        /// the default 15 entries, index 15 or above is out of range.
        /// </summary>
        public Color[] PaintColors = new Color[15];
        /// <summary>
        /// This and the next two dictionaries map slot names to the slots of the framed painting,
        /// the wall painting and the paint tool's copy. OnPaintTouch indexes all three by the
        /// touched slot's name, so each armature needs a slot of that name.
        /// </summary>
        private Dictionary<string, Slot> paintColorDic = new Dictionary<string, Slot>();
        private Dictionary<string, Slot> wallColorDic = new Dictionary<string, Slot>();
        private Dictionary<string, Slot> toolColorDic = new Dictionary<string, Slot>();
        private SpriteTouch paintTouch;

        public Armature paintArmInTool;
        private Armature wallPaintArm;
        private Armature paintArm;
        public GameObject Mask;

        public ParticleSystem missParticle;
        public ParticleSystem paintParticle;
        public ParticleSystem secondIconParticle;

        /// <summary>
        /// Set only by OnChangeColor, which is why OnPaintTouch waits for couldTouch.
        /// </summary>
        private Color curPaintColor;
        private Slot curPaintingSlot;
        /// <summary>
        /// Its displayIndex doubles as a flag: OnPaintTouch sets it to 1, and PaintFinish does
        /// nothing while it is 0, so closing needs at least one tinted slot.
        /// </summary>
        private DisplaySpriteFrames closeBtn;
        private Transform paint;
        /// <summary>
        /// Last target given to Shake; shaking the same target again is ignored until another
        /// target has been shaken.
        /// </summary>
        private Transform currentShakeTarget;

        #region Unity lifecycle
        new private void Awake()
        {
            // Prepare
            paintTouch = container.Find("paintTouch").GetComponent<SpriteTouch>();
            wallPaintArm = container.Find("painting_wall").GetComponent<Armature>();
            paintArm = container.Find("paintFrame/photoframe/slots/painting").GetComponent<Armature>();

            paint = container.Find("painting").transform;
            closeBtn = paint.GetComponentInChildren<DisplaySpriteFrames>();
        }

        public void ShowStory(System.Action callBack)
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
            startStory.StartStory();

            // When the start story ends, the three top buttons drop to y -60 with 0, 0.1 and 0.2 s
            // delays, and the paint bottle becomes tappable under a hand tip.
            startStory.OnStoryEnd += () =>
            {
                AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
                AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
                AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
                btnStore.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack);
                btnHome.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
                btnMoregame.DOAnchorPosY(-60, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
                paintTouch.touchEnable = true;
                LevelPageManager.Instance.uiController.ShowHandClickTip(paintTouch.transform.position);
            };

            // Only the animation names "55" and "56" are handled: the first starts the miss
            // particle 1.4 s in, the second stops it 0.3 s in.
            startStory.OnPlayAnimationCallBack += (role, animation) =>
            {
                if (animation.Equals("55"))
                {
                    StartCoroutine(DelayCallBack(1.4f, () =>
                     {
                         missParticle.Play();
                     }));
                }
                if (animation.Equals("56"))
                {
                    StartCoroutine(DelayCallBack(0.3f, () =>
                    {
                        missParticle.Stop();
                    }));
                }
            };
        }

        // Use this for initialization
        override protected void Start()
        {
            base.Start();
            // Armature
            foreach (Transform child in wallPaintArm.transform.Find("slots"))
            {
                wallColorDic.Add(child.name, child.GetComponent<Slot>());
            }
            foreach (Transform child in paintArmInTool.transform.Find("slots"))
            {
                toolColorDic.Add(child.name, child.GetComponent<Slot>());
            }
            foreach (Transform child in paintArm.transform.Find("slots"))
            {
                paintColorDic.Add(child.name, child.GetComponent<Slot>());
            }

            paintTouch.onDown.AddListener(OnPaintTouchEvennt);
            FinishPaintTouch.onDown.AddListener(OnFinishPaintTouchEvennt);
            NailTouch.onDown.AddListener(OnNailTouchEvennt);

            PenTool.OnCheckComplete.AddListener(OnPenToolFinish);
            // The frame's drag collider stays off until OnNailTouchEvennt has shrunk the frame.
            PaintDragTool.GetComponent<BoxCollider2D>().enabled = false;
        }

        override protected void PreLoadComplete()
        {
            base.PreLoadComplete();
        }
        #endregion

        #region Private func
        //缓慢放大主体
        public void ZoomInBody()
        {
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutQuart);
        }

        // 放大头部
        public void ZoomInHead(System.Action callback = null)
        {
            float during = 2f;
            Ease animCurve = Ease.OutQuad;
            // container and bg tween together for 2 s; the callback waits for container's move to
            // complete.
            container.DOScale(1.3f, during).SetEase(animCurve);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), during).SetEase(animCurve).OnComplete(() =>
            {
                if (callback != null) callback();
            });
            bg.DOScale(1.2f, during).SetEase(animCurve);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), during).SetEase(animCurve);
        }

        //缩小
        public void ZoomOut(System.Action callback = null)
        {
            float during = 1.2f;
            Ease animCurve = Ease.OutQuad;
            // Returns container and bg to scale 1 at the origin over 1.2 s, undoing either zoom.
            container.DOScale(1f, during).SetEase(animCurve);
            container.DOLocalMove(Vector3.zero, during).SetEase(animCurve).OnComplete(() =>
            {
                if (callback != null) callback();
            });
            bg.DOScale(1f, during).SetEase(animCurve);
            bg.DOLocalMove(Vector3.zero, during).SetEase(animCurve);
        }

        private void ShowMainArmature()
        {
        }

        // Update is called once per frame
        void Update()
        {
            // The A key jumps straight to the finish sequence; the Q key advances the finish
            // dialogue.
            if (Input.GetKeyDown(KeyCode.A))
            {
                OnAllToolsDone();
            }
            if (Input.GetKeyDown(KeyCode.Q))
            {
                finishStory.StartNextDialogue();
            }
        }

        /// <summary>
        /// Squash-and-stretch bounce that ends on the starting scale: two quarter-length swings,
        /// then a third-length return, so the total is about 0.83 of during.
        /// </summary>
        private void Shake(Transform target, System.Action callBack = null, float changeScale = 0.15f, float during = 1f)
        {
            if (currentShakeTarget == target)
            {
                return;
            }
            currentShakeTarget = target;
            var scale = target.localScale;
            Sequence seq = DOTween.Sequence();
            // A negative product means one axis is mirrored, so both components move the same way
            // to keep one magnitude growing and the other shrinking. Example with changeScale
            // 0.15: (1,1) goes to (1.15,0.85), then (0.85,1.15); (-1,1) goes to (-1.15,0.85), then
            // (-0.85,1.15).
            if (scale.x * scale.y > 0)
            {
                seq.Append(target.DOScale(new Vector3(scale.x + changeScale, scale.y - changeScale, scale.z), during / 4));
                seq.Append(target.DOScale(new Vector3(scale.x - changeScale, scale.y + changeScale, scale.z), during / 4));
            }
            else
            {
                seq.Append(target.DOScale(new Vector3(scale.x - changeScale, scale.y - changeScale, scale.z), during / 4));
                seq.Append(target.DOScale(new Vector3(scale.x + changeScale, scale.y + changeScale, scale.z), during / 4));
            }
            seq.Append(target.DOScale(new Vector3(scale.x, scale.y, scale.z), during / 3));
            seq.Play().OnComplete(() =>
            {
                if (callBack != null) callBack();
            });
        }

        // 涂料瓶子事件
        private void OnPaintTouchEvennt()
        {
            this.Mask.SetActive(true);
            AudioManager.Instance.PlaySoundEffect("drop");
            // Touch is turned off at once, so a second tap cannot restart the opening tweens.
            paintTouch.touchEnable = false;
            LevelPageManager.Instance.uiController.HideHandClickTip();
            // The painting grows to full height first; then the pen slides to x 140 and a hand tip
            // points from the pen to the rope canvas.
            paint.transform.DOScaleY(1, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                // show绳子
                PenTool.GetComponent<RectTransform>().DOAnchorPosX(140, 0.5f).OnComplete(() =>
                {
                    LevelPageManager.Instance.uiController.ShowHandTip(PenTool.transform.position, line.transform.position);
                });
            });
        }

        private void OnPenToolFinish()
        {
            // Runs when the pen's check completes: the "paint" audio stops, the drawn strokes are
            // wiped and the line slot shows its first frame.
            AudioManager.Instance.StopMusicByPath("paint");

            line.ClearCanvas();
            paint.Find("painting/slots/line").GetComponent<Slot>().displayIndex = 0;
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(line.transform.position);

            PenTool.SetDragEnable(false);

            // The pen slides off to x 700 and is destroyed; only then does bottomUI rise to 360.
            PenTool.GetComponent<RectTransform>().DOAnchorPosX(700, 0.5f).OnComplete(() =>
            {
                Destroy(PenTool.gameObject);
                bottomUI.DOAnchorPosY(360, 0.5f);
            });
        }

        /// <summary>
        /// Tints the touched slot with the current colour over 0.15 s, plus the same-named slot in
        /// the wall, tool and framed paintings, so every copy matches. Nothing happens until a
        /// colour is chosen.
        /// </summary>
        public void OnPaintTouch(Slot touchSlot)
        {
            if (!couldTouch)
            {
                return;
            }
            // The particle is placed at the slot's first child, so every touchable slot needs a
            // child.
            paintParticle.transform.position = touchSlot.transform.GetChild(0).position;
            paintParticle.Play();
            closeBtn.displayIndex = 1;
            AudioManager.Instance.PlaySoundEffect("drop");
            this.curPaintingSlot = touchSlot;
            CommonToolLogicManager.Instance.HandleSlotAlphaChange(curPaintingSlot, curPaintColor, 0.15f, null);
            CommonToolLogicManager.Instance.HandleSlotAlphaChange(wallColorDic[touchSlot.name], curPaintColor, 0.15f, null);
            CommonToolLogicManager.Instance.HandleSlotAlphaChange(toolColorDic[touchSlot.name], curPaintColor, 0.15f, null);
            CommonToolLogicManager.Instance.HandleSlotAlphaChange(paintColorDic[touchSlot.name], curPaintColor, 0.15f, null);
        }

        /// <summary>
        /// Set by the first colour choice and never cleared in this class.
        /// </summary>
        private bool couldTouch = false;
        public void OnChangeColor(GameObject go)
        {
            secondIconParticle.gameObject.SetActive(true);
            secondIconParticle.transform.position = go.transform.position;
            // The particle is reparented to the chosen swatch, and its scale is set afterwards, so
            // the 0.2 applies in the swatch's local space.
            secondIconParticle.transform.SetParent(go.transform);
            secondIconParticle.transform.localScale = Vector3.one * 0.2f;
            secondIconParticle.Play();

            couldTouch = true;
            // Example: the third child of the swatch parent has index 2 and selects
            // PaintColors[2], read through LevelPageManager's gameViewController.
            int index = DisplayGameObjects.GetIndexInParent(go);
            curPaintColor = LevelPageManager.Instance.gameViewController.PaintColors[index];
        }

        /// <summary>
        /// Ends the painting step once something has been painted: the close button shakes, the
        /// colours are saved and the scene is packed away.
        /// </summary>
        public void PaintFinish()
        {
            if (closeBtn.displayIndex == 0)
            {
                return;
            }
            AudioManager.Instance.PlaySoundEffect("drop");
            Shake(closeBtn.transform);
            Destroy(paintParticle.gameObject);
            // 绘画结束
            PaintDataSave();
            // Each step starts in the previous one's completion callback: bottomUI drops to -100,
            // the painting folds to zero height, the frame moves to x -0.25, and then the paint
            // tool is offered.
            bottomUI.DOAnchorPosY(-100, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
            {
                //收起绘画
                paint.transform.DOScaleY(0, 0.5f).OnComplete(() =>
                {
                    // 收起画框
                    paintFrame.transform.DOLocalMoveX(-0.25f, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
                    {
                        // 显示涂料瓶子
                        ShowTool(PaintTool);
                    });
                });
            });
        }

        /// <summary>
        /// Stores each mainArmature slot colour as four floats, keyed by the slot name plus the
        /// channel digit. For a slot "body", r, g, b and a go to "body0" to "body3". Children
        /// without a Slot are skipped.
        /// </summary>
        private void PaintDataSave()
        {
            foreach (Transform slot in mainArmature.transform.Find("slots"))
            {
                var childSlot = slot.GetComponent<Slot>();
                if (childSlot != null)
                {
                    PlayerPrefs.SetFloat(childSlot.name + 0, childSlot.color.r);
                    PlayerPrefs.SetFloat(childSlot.name + 1, childSlot.color.g);
                    PlayerPrefs.SetFloat(childSlot.name + 2, childSlot.color.b);
                    PlayerPrefs.SetFloat(childSlot.name + 3, childSlot.color.a);
                }
            }
        }

        /// <summary>
        /// The arrow hint is hidden, and drag comes back each time the drager finishes a tween.
        /// Once HandleMoveToTarget has moved the tool, the framed painting fades in to white, the
        /// frame tool is offered and the collider is removed one second later.
        /// </summary>
        public void OnPaintToolHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
            {
                tool.SetDragEnable(true);
            };

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                Destroy(tool.gameObject);
                // paintin改成可见
                CommonToolLogicManager.Instance.HandleArmatureAlphaChange(paintArm, Color.white, 0.3f, null);
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position);
                ShowTool(FrameTool);
                StartCoroutine(DelayCallBack(1, () =>
                {
                    tool.RemoveCurrentCollider(() => { }, true);
                }));
            }, 0.2f);
        }

        /// <summary>
        /// Same pattern as OnPaintToolHover; this callback fades in the photoframe slot and makes
        /// the frame tappable, which leads to OnFinishPaintTouchEvennt.
        /// </summary>
        public void OnFrameToolHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
            {
                tool.SetDragEnable(true);
            };

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                AudioManager.Instance.PlaySoundEffect("drop");
                Destroy(tool.gameObject);
                CommonToolLogicManager.Instance.HandleSlotAlphaChange(paintFrame.Find("photoframe/slots/photoframe").GetComponent<Slot>(), Color.white, 0.3f, null);
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position);
                FinishPaintTouch.touchEnable = true;
                LevelPageManager.Instance.uiController.ShowHandClickTip(FinishPaintTouch.transform.position);
                StartCoroutine(DelayCallBack(1, () =>
                {
                    tool.RemoveCurrentCollider(() => { }, true);
                }));
            }, 0.2f);
        }

        private void OnFinishPaintTouchEvennt()
        {
            AudioManager.Instance.PlaySoundEffect("drop");
            FinishPaintTouch.touchEnable = false;
            LevelPageManager.Instance.uiController.HideHandClickTip();
            // The frame turns 90 degrees on Y, edge-on and so out of sight, before the nail turns
            // to face the camera; OnNailTouchEvennt swaps them back.
            paintFrame.DOLocalRotate(new Vector3(0, 90, 0), 0.15f).OnComplete(() =>
            {
                nailTrans.DOLocalRotate(new Vector3(0, 0, 0), 0.15f).OnComplete(() =>
                {
                    ShowTool(NailTool);
                });
            });
        }

        // 释放钉子
        public void OnNailToolHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
            {
                tool.SetDragEnable(true);
            };

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                AudioManager.Instance.PlaySoundEffect("drop");
                // The nail tool returns to its start while the nail sprite fades in at the target.
                // When the collider is removed, the nail tool is destroyed and the hammer is
                // offered.
                tool.drager.BackPosition();
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.position);
                currentTarget.parent.GetComponent<SpriteRenderer>().DOFade(1, 0.3f);
                tool.RemoveCurrentCollider(() =>
                {
                    Destroy(tool.gameObject);
                    ShowTool(HammerTool);

                }, true);
            }, 0.2f);
        }

        /// <summary>
        /// Counts hammer hits; from 4 on, the hammer slides out instead of becoming draggable
        /// again.
        /// </summary>
        private int nailNum = 0;
        // 撞钉子
        public void OnHammerToolHover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
            {
                // This runs after the drager's return tween. nailNum is raised before BackPosition
                // starts that tween, so on the fourth hit the check already sees 4.
                if (nailNum >= 4)
                {
                    HideTool(tool);
                }
                else
                {
                    tool.SetDragEnable(true);
                }
            };

            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, () =>
            {
                // The strike effects start 0.25 s into "2_move". Stopping the particle first makes
                // Play restart it; then the slot fades to white and the "nial" child is hidden.
                StartCoroutine(DelayCallBack(0.25f, () =>
                 {
                     var particleSystem = tool.GetComponentInChildren<ParticleSystem>();
                     particleSystem.Stop();
                     particleSystem.Play();
                     AudioManager.Instance.PlaySoundEffect("LV3/hammer");
                     CommonToolLogicManager.Instance.HandleSlotAlphaChange(currentTarget.GetComponentInParent<Slot>(), Color.white, 0.3f, null);
                     currentTarget.parent.Find("nial").gameObject.SetActive(false);
                 }));

                var armature = tool.GetComponentInChildren<Armature>();
                // Counting, returning and removing the collider wait for "2_move" to finish.
                armature.PlayAnimation("2_move", () =>
                {
                    LevelPageManager.Instance.PlayQuanpingsmallParticleAt(currentTarget.transform.position);
                    nailNum++;

                    tool.drager.BackPosition();
                    tool.RemoveCurrentCollider(() =>
                    {
                        // Runs once the last nail is hit: the nail can then be tapped to go on to
                        // hanging.
                        NailTouch.touchEnable = true;
                        LevelPageManager.Instance.uiController.ShowHandClickTip(NailTouch.transform.position);
                    }, true);
                });
            }, 0.2f);
        }

        private void OnNailTouchEvennt()
        {
            AudioManager.Instance.PlaySoundEffect("drop");
            NailTouch.touchEnable = false;
            LevelPageManager.Instance.uiController.HideHandClickTip();
            // The nail turns edge-on, and the frame turns back and shrinks to half size. Only then
            // is its drag collider enabled, with a hand tip from the frame to the wall painting.
            nailTrans.DOLocalRotate(new Vector3(0, 90, 0), 0.15f).OnComplete(() =>
            {
                paintFrame.DOLocalRotate(new Vector3(0, 0, 0), 0.15f).OnComplete(() =>
                {
                    paintFrame.DOScale(Vector3.one * 0.5f, 0.5f).SetEase(Ease.InBack).OnComplete(() =>
                    {
                        PaintDragTool.GetComponent<BoxCollider2D>().enabled = true;
                        LevelPageManager.Instance.uiController.ShowHandTip(PaintDragTool.transform.position, wallPaintArm.transform.position);
                    });
                });
            });
        }

        // 墙绘画
        public void OnPaintDragHover(GameObject tool, GameObject target)
        {
            // Last step: the dragged frame is destroyed, the wall painting fades in, dragging is
            // paused and its collider switched off, and OnAllToolsDone starts the finish.
            AudioManager.Instance.PlaySoundEffect("drop");
            Destroy(tool);
            target.transform.Find("Arrow").gameObject.SetActive(false);
            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(target.transform.position);
            // paintin改成可见
            CommonToolLogicManager.Instance.HandleArmatureAlphaChange(wallPaintArm, Color.white, 0.3f, null);
            PaintDragTool.PauseDragState();
            PaintDragTool.GetComponent<BoxCollider2D>().enabled = false;
            OnAllToolsDone();
            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(container.transform.position);
        }

        /// <summary>
        /// Keeps drag off while the tool slides to x 140, then points a hand tip at colliders[0]
        /// and enables drag, so the tool needs at least one collider.
        /// </summary>
        private void ShowTool(CollisionTriggerTool tool)
        {
            tool.SetDragEnable(false);
            tool.GetComponent<RectTransform>().DOAnchorPosX(140, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                var currentTarget = tool.colliders[0].transform;
                LevelPageManager.Instance.uiController.ShowHandTip(tool.transform.position, currentTarget.position);
                tool.SetDragEnable(true);
            });
        }

        /// <summary>
        /// The opposite of ShowTool: drag off, slide out to x 700, then destroy.
        /// </summary>
        private void HideTool(CollisionTriggerTool tool)
        {
            tool.SetDragEnable(false);
            tool.GetComponent<RectTransform>().DOAnchorPosX(700, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                Destroy(tool.gameObject);
            });
        }

        override protected void OnAllToolsDone()
        {
            StartCoroutine(StartFinishStory());

        }

        /// <summary>
        /// Waits 1 s, restores the story's scale, enables it and hides the first bar and book
        /// button. After another 0.7 s it starts the story; OnGameDone is attached after StartStory
        /// and runs when the story ends.
        /// </summary>
        IEnumerator StartFinishStory()
        {
            // 等待1秒
            yield return new WaitForSeconds(1f);
            finishStory.transform.localScale = Vector3.one;
            finishStory.enabled = true;
            LevelPageManager.Instance.uiController.HideFirstBar();
            baseUIController.HideBookBtn();
            yield return new WaitForSeconds(0.7f);
            finishStory.StartStory();
            finishStory.OnStoryEnd += OnGameDone;
        }

        override protected void OnGameDone()
        {
            base.OnGameDone();
        }
        #endregion
    }
}
