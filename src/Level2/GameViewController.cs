/*
 * Runs one level as a fixed chain of tool steps over the objects under Feather: an opening story,
 * then scissors open a box, a feather goes into it, a brush spreads glue from a bowl, two chain
 * pieces are placed, and clip, pliers, circle and feather steps follow, ending with necklace and
 * gem choices and a closing story. Each hover handler runs when its tool is dropped on a collider.
 * It hides that target's Arrow child, waits for CommonToolLogicManager.HandleMoveToTarget, plays
 * its effect, and then enables or swaps in the next tool and shows a hand tip. Awake caches every
 * scene reference these handlers share, so it must run before Start and before any handler.
 * armIndex counts clip drops, and necklaceIndex carries the necklace picked in the second bar over
 * to the later drop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;

namespace Level2
{
    public class GameViewController : BaseGameViewController
    {
        [Space]
        public LevelStartStory startStory;
        /// <summary>
        /// Enabled when the opening story ends, then started by StartFinishStory, which also hooks
        /// OnGameDone to its end.
        /// </summary>
        public LevelFinishStory finishStory;

        /// <summary>
        /// Root of the level's scene objects. Awake resolves every child by path under it, and
        /// Transform.Find returns null for a missing path, so renaming a child makes Awake throw.
        /// </summary>
        public Transform Feather;
        /// <summary>
        /// World point the brush moves to in the bowl step.
        /// </summary>
        public Transform brushPos;
        /// <summary>
        /// btnHome, btnStore and btnMoregame slide to anchored y -60 when the opening story ends.
        /// </summary>
        public RectTransform btnHome;
        public RectTransform btnStore;
        public RectTransform btnMoregame;

        /// <summary>
        /// Started when the opening story plays animation "29". It is stopped and destroyed when
        /// the story ends.
        /// </summary>
        public ParticleSystem flour;
        /// <summary>
        /// Played for 7.2 seconds whenever the opening story plays animation "28".
        /// </summary>
        public ParticleSystem flyParticle;

        /// <summary>
        /// Parent of the tool objects that EnaleCurTool, ShowTool and ShowToolTip look up by name.
        /// </summary>
        Transform tools;
        /// <summary>
        /// Box that the scissors open and the first feather drops into. It is destroyed at the end
        /// of OnFeather1ToolHover.
        /// </summary>
        Bone2D.Armature boxArm;
        /// <summary>
        /// Faded to clear once the box leaves, at the same time chainArm fades to white.
        /// </summary>
        Bone2D.Armature featherArm;
        //链子
        Bone2D.Armature chainArm, clipArm, circleArm;
        //项链
        Bone2D.Armature necklaceArm;
        /// <summary>
        /// Bowl shown after the box leaves, used by the brush step, then slid away and destroyed.
        /// </summary>
        Transform bowlTrans;
        /// <summary>
        /// Jump target inside the box for the first feather. It is a child of boxArm, so it goes
        /// when the box is destroyed.
        /// </summary>
        Transform featherPos;
        /// <summary>
        /// Clickable spot that OnFeatherTouch listens to. Its position also anchors several
        /// particle bursts and hand tips.
        /// </summary>
        SpriteTouch featherTouch;

        /// <summary>
        /// Feather inside the box step. Start disables its touch until the scissors have opened the
        /// box.
        /// </summary>
        CollisionTriggerTool featherTool1;
        /// <summary>
        /// Revealed and slid in once the brush step ends.
        /// </summary>
        CollisionTriggerTool chainTool1;
        /// <summary>
        /// Revealed and slid in once the first chain piece is placed.
        /// </summary>
        CollisionTriggerTool chainTool2;
        /// <summary>
        /// Separate from featherTool1. It is the Container/FeatherTool object, which is moved into
        /// place after the clip step and unlocked by OnFeatherTouch.
        /// </summary>
        CollisionTriggerTool featherTool;


        /// <summary>
        /// Spot used for particle bursts after the clip step and on each gem change.
        /// </summary>
        Transform particlePos;

        /// <summary>
        /// Counts accepted clip drops and starts at -1. The first drop raises it to 0 and plays
        /// clip animation 0. The second raises it to 1 and plays animation 1, then unlocks the
        /// circle tool. From then on OnLippersTool1Hover returns early.
        /// </summary>
        int armIndex = -1;
        /// <summary>
        /// Glue display on the chain, faded to white during the brush step.
        /// </summary>
        Bone2D.Slot glueSlot;
        /// <summary>
        /// Gem display on the necklace. OnChangeGem sets its displayIndex directly.
        /// </summary>
        Bone2D.Slot gemSlot;
        /// <summary>
        /// Holds -1 until OnChangeNecklace stores the picked item's sibling index.
        /// OnNecklaceToolHover writes it into the target slot.
        /// </summary>
        int necklaceIndex = -1;
        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
        /// <summary>
        /// Caches every scene reference used by the handlers. Each lookup throws if its path is
        /// missing, because Find returns null and the result is dereferenced.
        /// </summary>
        void Awake()
        {
            particlePos = Feather.Find("Container/particlePos").transform;
            tools = Feather.Find("Tools").transform;
            boxArm = Feather.Find("Container/box").GetComponent<Bone2D.Armature>();
            featherArm = Feather.Find("Container/feather").GetComponent<Bone2D.Armature>();
            chainArm = Feather.Find("Container/chain").GetComponent<Bone2D.Armature>();

            // The clip armature is a child of Container/FeatherTool, the object later held in
            // featherTool, so it moves with featherTool in OnLippersTool1Hover.
            clipArm = Feather.Find("Container/FeatherTool/clip").GetComponent<Bone2D.Armature>();

            circleArm = Feather.Find("Container/circle").GetComponent<Bone2D.Armature>();
            necklaceArm = Feather.Find("Container/necklace").GetComponent<Bone2D.Armature>();
            bowlTrans = Feather.Find("Container/bowl").transform;
            featherTouch = Feather.Find("Container/spriteTouch").GetComponent<SpriteTouch>();


            // Searched under featherArm's own transform, not under tools like the other tools.
            featherTool1 = featherArm.transform.Find("FeatherTool").GetComponent<CollisionTriggerTool>();
            chainTool1 = tools.Find("ChainTool1").GetComponent<CollisionTriggerTool>();
            chainTool2 = tools.Find("ChainTool2").GetComponent<CollisionTriggerTool>();

            featherTool = Feather.Find("Container/FeatherTool").GetComponent<CollisionTriggerTool>();
            // Found under boxArm, so it is only valid while the box exists.
            featherPos = boxArm.transform.Find("featherPos").transform;
            glueSlot = chainArm.transform.Find("slots/glue").GetComponent<Bone2D.Slot>();
            gemSlot = necklaceArm.transform.Find("slots/gem").GetComponent<Bone2D.Slot>();

        }

        /// <summary>
        /// Starts the opening story, then subscribes its end handler and its per-animation handler.
        /// Each call adds new subscriptions, so calling it twice would run the end sequence twice.
        /// </summary>
        public void ShowStory(Action callBack)
        {
            startStory.StartStory();
            startStory.OnStoryEnd += () =>
            {
                //做一个动画
                flour.Stop();
                // After this the flour field refers to a destroyed object.
                GameObject.Destroy(flour.gameObject);
                AudioManager.Instance.PlaySoundEffect("UI/RopeSwing");
                AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.2f);
                AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1, 0.4f);
                // Each button takes 0.2 seconds with an OutBack overshoot. Delays of 0, 0.1 and
                // 0.2 seconds stagger store, home and btnMoregame.
                btnStore.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack);
                btnHome.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.1f);
                btnMoregame.DOAnchorPosY(-60f, 0.2f).SetEase(Ease.OutBack).SetDelay(0.2f);
                finishStory.enabled = true;
                // Feather shrinks to 0.9 here; OnHandTouch brings it back to 1.
                Feather.DOScale(Vector3.one * 0.9f, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
                {
                    ShowToolTip("ScissorTool");
                });
            };

            // Runs for each animation a story role plays. Animation names are compared as exact
            // strings.
            startStory.OnPlayAnimationCallBack += delegate (GameObject role, string animation)
            {
                if (animation.Equals("28"))
                {
                    flyParticle.Play();
                    // DelayCallBack waits 7.2 seconds in a coroutine before stopping the
                    // particles.
                    StartCoroutine(DelayCallBack(7.2f, delegate
                    {
                        flyParticle.Stop();
                    }));
                }
                if (animation.Equals("29"))
                {
                    flour.Play();
                }
            };
        }

        /// <summary>
        /// Locks the box feather until the scissors have opened the box, and wires clicks on
        /// featherTouch to OnFeatherTouch.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            featherTool1.SetTouchEnable(false);
            featherTouch.onDown.AddListener(OnFeatherTouch);
        }

        /// <summary>
        /// Key A jumps straight to the closing sequence through OnAllToolsDone, and key Q advances
        /// the finish story's dialogue.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                OnAllToolsDone();
            }
            if (Input.GetKeyDown(KeyCode.Q))
            {
                finishStory.StartNextDialogue();
            }
        }

        public void StartGame()
        {


        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        public void ZoomInBody()
        {
            // Tweens the inherited container to scale 1.5 and a fixed local offset over 0.4
            // seconds.
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase(Ease.OutQuart);
        }

        /// <summary>
        /// Tweens container and bg together over 2 seconds with the same ease. The callback is tied
        /// to the container's move, which ends at the same time as the other three tweens.
        /// </summary>
        public void ZoomInHead(Action callback = null)
        {
            float time = 2f;
            Ease ease = Ease.OutQuad;
            container.DOScale(1.3f, time).SetEase(ease);
            container.DOLocalMove(new Vector3(0.2f, -0.5f, 0), time).SetEase(ease).OnComplete(delegate
            {
                callback?.Invoke();
            });
            bg.DOScale(1.2f, time).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.2f, 0.5f, 0), time).SetEase(ease);
        }

        /// <summary>
        /// Returns container and bg to scale 1 and the origin over 1.2 seconds, then calls the
        /// callback when the container's move ends.
        /// </summary>
        public void ZoomOut(Action callback = null)
        {
            float time = 1.2f;
            Ease ease = Ease.OutQuad;
            container.DOScale(1f, time).SetEase(ease);
            container.DOLocalMove(Vector3.zero, time).SetEase(ease).OnComplete(delegate
            {
                callback?.Invoke();
            });
            bg.DOScale(1f, time).SetEase(ease);
            bg.DOLocalMove(Vector3.zero, time).SetEase(ease);
        }

        void ShowMainArmature(Action callback)
        {

        }

        /***************** 工具逻辑  ****************/

        public void OnHandTouch()
        {
            // Hides the click tip and restores Feather from the 0.9 scale set when the opening
            // story ended.
            LevelPageManager.Instance.uiController.HideHandClickTip();
            Feather.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack);
        }

        /***************剪刀*********************/
        public void OnScissorToolHover(CollisionTriggerTool tool)
        {
            // The collider is copied into a local so the delayed callbacks use the target hit at
            // this moment.
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            // The Arrow child is optional; a missing one makes Find return null and the check is
            // skipped.
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {
                // Waits 0.8 seconds after the tool reaches the target before the box sequence
                // starts.
                StartCoroutine(DelayCallBack(0.8f, delegate
                {
                    // Kills the DOTweenAnimation on the target's parent before the fade, so its
                    // tween stops driving the image.
                    currentTarget.parent.GetComponent<DOTweenAnimation>().DOKill();
                    // The collider is removed only after the 0.3 second fade completes.
                    currentTarget.parent.GetComponent<Image>().DOFade(0, 0.3f).OnComplete(() => tool.RemoveCurrentCollider());
                    // The box grows to scale 80 over 0.5 seconds and then plays "2_open". The
                    // feather tilts 10 degrees, and its touch is enabled only after that rotation
                    // ends.
                    boxArm.transform.DOScale(Vector3.one * 80f, 0.5f).OnComplete(() =>
                    {
                        boxArm.PlayAnimation("2_open");
                        LevelPageManager.Instance.uiController.ShowHandTip(featherTool1.transform.position, boxArm.transform.Find("featherTarget").position, 0.5f);
                        featherTool1.transform.DOLocalRotate(new Vector3(0, 0, 10f), 0.3f).OnComplete(delegate
                        {
                            featherTool1.SetTouchEnable(true);
                        });
                    });
                    // The scissors return at once, without waiting for the box tweens.
                    tool.drager.BackPosition();
                }));
            });
        }

        /******************第一次羽毛点击**********************/
        public void OnFeather1ToolHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {
                // Shrinking to zero and jumping (height 1.2, one jump) both take 1 second, so the
                // feather vanishes as it lands at featherPos.
                tool.transform.DOScale(Vector3.zero, 1f);
                tool.transform.DOJump(featherPos.position, 1.2f, 1, 1f).OnComplete(delegate
                {
                    AudioManager.Instance.PlaySoundEffect("drop");
                    // Display index 0 on the feather2_in slot shows the feather inside the box
                    // before it closes.
                    boxArm.transform.Find("slots/feather2_in").GetComponent<Bone2D.Slot>().displayIndex = 0;
                    LevelPageManager.Instance.PlayQuanpingsmallParticleAt(boxArm.transform.Find("featherPos").position);
                    boxArm.PlayAnimation("3_close", delegate
                     {
                         LevelPageManager.Instance.PlayQuanpingsmallParticleAt(boxArm.transform.Find("featherPos").position);
                         AudioManager.Instance.PlaySoundEffect("UI/tray_out", 1f, 0.1f);
                         // The box slides out to local x 600 with InBack, and only then are the
                         // box and the dropped feather destroyed.
                         boxArm.transform.DOLocalMoveX(600f, 0.5f).SetEase(Ease.InBack).OnComplete(delegate
                         {
                             GameObject.Destroy(boxArm.gameObject);
                             GameObject.Destroy(tool.gameObject);
                             CommonToolLogicManager.Instance.HandleArmatureAlphaChange(featherArm, Color.clear, 0.3f, null);
                             // The bowl appears only after chainArm has faded in. The brush is
                             // enabled once the bowl finishes sliding to local x 175.
                             CommonToolLogicManager.Instance.HandleArmatureAlphaChange(chainArm, Color.white, 0.3f, delegate
                             {
                                 bowlTrans.gameObject.SetActive(true);
                                 bowlTrans.DOLocalMoveX(175f, 1f).SetEase(Ease.OutBack).OnComplete(delegate
                                 {
                                     EnaleCurTool("BrushTool");
                                     ShowToolTip("BrushTool");
                                 });
                             });
                         });
                     });
                });
            });
        }

        /***************刷子*****************/
        public void OnBrushToolHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {
                // The stir uses a relative X move of 10 with 4 Yoyo loops: out, back, out, back.
                // Four loops of 0.3 seconds take 1.2 seconds and end where the brush started.
                AudioManager.Instance.PlaySoundEffect("rub");
                //搅拌碗内物体
                tool.transform.DOLocalMoveX(10, 0.3f).SetLoops(4, LoopType.Yoyo).SetRelative().OnComplete(delegate
                {
                    //放到碗里
                    tool.transform.DOMove(brushPos.position, 0.5f).OnComplete(delegate
                    {
                        AudioManager.Instance.PlaySoundEffect("rub");
                        // The glue slot fades to white over 0.7 seconds while the smaller stir
                        // (offset 3, 4 loops) runs.
                        CommonToolLogicManager.Instance.HandleSlotAlphaChange(glueSlot, Color.white, 0.7f);

                        tool.transform.DOLocalMoveX(3, 0.3f).SetLoops(4, LoopType.Yoyo).SetRelative().OnComplete(delegate
                        {
                            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(featherTouch.transform.position);
                            tool.drager.BackPosition();
                            // The bowl is destroyed after sliding out to x 600. Only then is
                            // chainTool1 activated and slid in to local x 200.
                            bowlTrans.DOLocalMoveX(600f, 0.5f).OnComplete(delegate
                            {
                                GameObject.Destroy(bowlTrans.gameObject);
                                chainTool1.gameObject.SetActive(true);
                                chainTool1.transform.DOLocalMoveX(200f, 0.5f).SetEase(Ease.OutBack).OnComplete(delegate
                                {
                                    EnaleCurTool("ChainTool1");
                                    ShowToolTip("ChainTool1");
                                });
                            });
                        });
                    });
                });
            });
        }

        /**************链条************************/
        public void OnChain1Hover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {
                AudioManager.Instance.PlaySoundEffect("drop");
                // The target's parent must carry a Bone2D.Slot. Setting its displayIndex to 0
                // shows the placed chain piece.
                currentTarget.parent.GetComponent<Bone2D.Slot>().displayIndex = 0;
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(featherTouch.transform.position);
                GameObject.Destroy(tool.gameObject);
                chainTool2.gameObject.SetActive(true);
                // chainTool2 slides in over 1 second, and its tool and hint are enabled when the
                // slide ends.
                chainTool2.transform.DOLocalMoveX(200f, 1f).SetEase(Ease.OutBack).OnComplete(delegate
                {
                    EnaleCurTool("ChainTool2");
                    ShowToolTip("ChainTool2");
                });
            });
        }

        public void OnChain2Hover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {
                AudioManager.Instance.PlaySoundEffect("drop");
                currentTarget.parent.GetComponent<Bone2D.Slot>().displayIndex = 0;
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(featherTouch.transform.position);
                GameObject.Destroy(tool.gameObject);
                // Unlike the first chain step, the clip tool is enabled directly with no slide-in.
                EnaleCurTool("ClipTool");
                ShowToolTip("ClipTool");
            });
        }

        public void OnClipToolHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {
                AudioManager.Instance.PlaySoundEffect("LV2/metal");
                tool.drager.BackPosition();
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(featherTouch.transform.position);
                // Swaps the chain armature for the clip armature at the same moment.
                clipArm.gameObject.SetActive(true);
                chainArm.gameObject.SetActive(false);
                // ShowTool finds the current tool under tools by its name and hands it, with
                // PliersTool1, to HandleScaleTool. The pliers hint waits for that handoff to
                // finish.
                ShowTool(tool.name, "PliersTool1", delegate
                {
                    ShowToolTip("PliersTool1");
                });
            });
        }

        public void OnLippersTool1Hover(CollisionTriggerTool tool)
        {
            // The hand tip is hidden even on drops that the guard below then ignores.
            LevelPageManager.Instance.uiController.HideHandTip();
            // After two accepted drops armIndex is 1, and every later drop stops here.
            if (armIndex >= 1)
            {
                return;
            }
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            // Subscribed on each accepted drop and run when the drager finishes its return tween.
            // It shows a hand tip toward each collider that is not null, then re-enables and shows
            // the tool.
            tool.drager.OnTweenOverAction += delegate
            {
                for (int i = 0; i < tool.colliders.Length; i++)
                {
                    if (tool.colliders[i] != null)
                    {
                        LevelPageManager.Instance.uiController.ShowHandTip(tool.transform.position, tool.colliders[i].transform.position, 0.5f);
                    }
                }
                tool.SetDragEnable(true);
                tool.gameObject.SetActive(true);
            };
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {
                AudioManager.Instance.PlaySoundEffect("drop");
                // The pliers are hidden while the clip animation plays; the return handler above
                // makes them visible again.
                tool.gameObject.SetActive(false);
                armIndex++;
                AudioManager.Instance.PlaySoundEffect("LV2/metal", 1f, 0.5f);
                // First drop: armIndex is 0, so animation 0 plays, then the tool returns and its
                // current collider is removed.
                if (armIndex == 0)
                {
                    clipArm.PlayAnimationByIndex(0, () => { tool.drager.BackPosition(); tool.RemoveCurrentCollider(); });
                }else if (armIndex == 1)
                {
                    clipArm.PlayAnimationByIndex(1, delegate
                    {
                        tool.drager.BackPosition();
                        tool.RemoveCurrentCollider(delegate
                        {
                            LevelPageManager.Instance.PlayQuanpingsmallParticleAt(particlePos.position);
                            // Moving featherTool also moves clipArm, which is its child.
                            featherTool.transform.DOLocalMove(new Vector3(64, 242, 0), 0.5f).OnComplete(delegate
                            {
                                LevelPageManager.Instance.uiController.ShowHandTip(tools.Find("CircleTool").position, featherTouch.transform.position);
                                // After a 0.2 second delay the circle tool is enabled and its hint
                                // shown.
                                StartCoroutine(DelayCallBack(0.2f, delegate
                                {
                                    EnaleCurTool("CircleTool");
                                    ShowToolTip("CircleTool");
                                }));
                            });
                        });
                        // Animation index 2 is started right after the collider removal is
                        // requested.
                        clipArm.PlayAnimationByIndex(2);
                    });
                }
            });
        }

        /****************圆形工具*************************/
        public void OnCircleToolHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {
                AudioManager.Instance.PlaySoundEffect("drop");
                tool.drager.BackPosition();
                // The circle armature fades to white before the pliers are swapped for
                // PliersTool2.
                CommonToolLogicManager.Instance.HandleArmatureAlphaChange(circleArm, Color.white);
                LevelPageManager.Instance.PlayQuanpingsmallParticleAt(featherTouch.transform.position);
                ShowTool(tool.name, "PliersTool2", delegate
                {
                    ShowToolTip("PliersTool2");
                });
            });
        }

        public void OnLipsersTool2Hover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {
                AudioManager.Instance.PlaySoundEffect("drop");
                // The tool is only hidden, not destroyed, so ShowTool can still find it by name
                // and swap it for PliersTool3 once "1_clamp1" ends.
                tool.gameObject.SetActive(false);
                AudioManager.Instance.PlaySoundEffect("LV2/metal", 1f, 0.5f);
                circleArm.PlayAnimation("1_clamp1", delegate
                {
                    ShowTool(tool.name, "PliersTool3", () => { ShowToolTip("PliersTool3"); });
                });
            });
        }

        public void OnLipsersTool3Hover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {

                AudioManager.Instance.PlaySoundEffect("drop");
                // This step destroys the tool and calls no ShowTool. It ends by letting
                // featherTouch accept a click.
                GameObject.Destroy(tool.gameObject);
                AudioManager.Instance.PlaySoundEffect("LV2/metal", 1f, 0.5f);
                circleArm.PlayAnimation("2_clamp2", delegate
                {
                    featherTouch.touchEnable = true;
                    LevelPageManager.Instance.uiController.ShowHandClickTip(featherTouch.transform.position);
                });
            });
        }

        /// <summary>
        /// Reached through featherTouch.onDown, wired in Start. Touch is turned off first so repeat
        /// clicks cannot replay "3_pull".
        /// </summary>
        void OnFeatherTouch()
        {
            AudioManager.Instance.PlaySoundEffect("drop");
            featherTouch.touchEnable = false;
            LevelPageManager.Instance.uiController.HideHandClickTip();
            AudioManager.Instance.PlaySoundEffect("LV2/metal", 1f, 0.5f);
            circleArm.PlayAnimation("3_pull", delegate
            {
                circleArm.PlayAnimation("4_disappear", delegate
                {
                    // Once "4_disappear" ends, featherTool is unlocked and the hand tip points
                    // from it to its first collider.
                    featherTool.GetComponent<UIToolCompleteCheck>().SetTouchEnable(true);
                    CollisionTriggerTool featherTrigger = featherTool.GetComponent<CollisionTriggerTool>();
                    LevelPageManager.Instance.uiController.ShowHandTip(featherTool.transform.position, featherTrigger.colliders[0].transform.position);
                });
            });
        }

        /***********************羽毛工具******************************/
        public void OnFeatherHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {
                AudioManager.Instance.PlaySoundEffect("drop");
                GameObject.Destroy(tool.gameObject);
                AudioManager.Instance.PlaySoundEffect("LV2/metal", 1f, 0.5f);
                // "5_cross" is not awaited; the swap to PliersTool4 starts at the same time.
                circleArm.PlayAnimation("5_cross");
                ShowTool(tool.name, "PliersTool4", delegate
                {
                    ShowToolTip("PliersTool4");
                });
            });
        }

        public void OnLipsersTool4Hover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {
                AudioManager.Instance.PlaySoundEffect("drop");
                tool.drager.BackPosition();
                AudioManager.Instance.PlaySoundEffect("LV2/metal", 1f, 0.5f);
                circleArm.PlayAnimation("6_clamp3", delegate
                {
                    // The circle fades out while the necklace armature fades in, both over 0.3
                    // seconds. The necklace tool is then enabled with a click tip.
                    CommonToolLogicManager.Instance.HandleArmatureAlphaChange(circleArm, Color.clear, 0.3f);
                    CommonToolLogicManager.Instance.HandleArmatureAlphaChange(necklaceArm, Color.white, 0.3f);
                    EnaleCurTool("NecklaceTool");
                    LevelPageManager.Instance.uiController.ShowHandClickTip(tools.Find("NecklaceTool").position);
                });
            });
        }

        /******************项链工具*********************/
        public void OnNecklaceToolClick(UIToolCompleteCheck tool)
        {
            // Clicking the necklace tool opens the second bar with argument 0 and hides the click
            // tip.
            LevelPageManager.Instance.uiController.ShowSecondBar(0);
            LevelPageManager.Instance.uiController.HideHandClickTip();
        }
        public void OnNecklaceToolHover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            Transform arrow = currentTarget.Find("Arrow");
            if (arrow)
            {
                arrow.gameObject.SetActive(false);
            }
            LevelPageManager.Instance.uiController.HideHandTip();
            CommonToolLogicManager.Instance.HandleMoveToTarget(tool, delegate
            {
                AudioManager.Instance.PlaySoundEffect("drop");
                // Shows the necklace last picked in OnChangeNecklace, or -1 if none was picked.
                currentTarget.parent.GetComponent<Bone2D.Slot>().displayIndex = necklaceIndex;
                // Reopens the second bar with argument 1 when the tool has finished returning.
                tool.drager.OnTweenOverAction += delegate
                {
                    LevelPageManager.Instance.uiController.ShowSecondBar(1);
                };
                tool.drager.BackPosition();
            });
        }

        /// <summary>
        /// Stores the picked item's sibling index for the later drop. The icon is taken from the
        /// item's second child's Image, so each item needs at least two children.
        /// </summary>
        public void OnChangeNecklace(GameObject go)
        {
            GamePageManager.gamePageInstance.PlayRandomSoundImmediately();
            int index = DisplayGameObjects.GetIndexInParent(go);
            necklaceIndex = index;
            Image toolIcon = tools.Find("NecklaceTool/Tool").GetComponent<Image>();
            toolIcon.sprite = go.transform.GetChild(1).GetComponent<Image>().sprite;
            toolIcon.SetNativeSize();
            // Reapplies the picked sprite after each return tween. Every pick adds another
            // handler, and they run in subscription order, so the most recent pick is applied
            // last.
            toolIcon.GetComponentInParent<CollisionTriggerTool>().drager.OnTweenOverAction += delegate
            {
                toolIcon.sprite = go.transform.GetChild(1).GetComponent<Image>().sprite;
                toolIcon.SetNativeSize();
            };
        }

        /// <summary>
        /// Unlocks the necklace tool in two stages, 0.6 and then 0.5 seconds apart. Drag and the
        /// hand tip toward featherTouch come only in the second stage, 1.1 seconds after
        /// confirmation.
        /// </summary>
        public void OnNecklaceConfirmed()
        {
            StartCoroutine(DelayCallBack(0.6f, delegate
            {
                var tool = tools.Find("NecklaceTool").GetComponent<UIToolCompleteCheck>();
                tool.clickTool = false;
                tool.SetTouchEnable(true);
                StartCoroutine(DelayCallBack(0.5f, delegate
                {
                    tool.clickTool = false;
                    tool.SetTouchEnable(true);
                    tool.GetComponent<CollisionTriggerTool>().SetDragEnable(true);
                    LevelPageManager.Instance.uiController.ShowHandTip(tool.transform.position, featherTouch.transform.position, 1f);
                }));
            }));
        }

        public void OnChangeGem(GameObject go)
        {
            GamePageManager.gamePageInstance.PlayRandomSoundImmediately();
            int index = DisplayGameObjects.GetIndexInParent(go);
            // The gem shows as soon as it is picked, with no drag step.
            gemSlot.displayIndex = index;
            LevelPageManager.Instance.PlayQuanpingRandomSmallParticleAt(particlePos.position);
        }

        public void OnGemConfirmed()
        {
            // From confirmation: 3 seconds of particles, 0.5 seconds for Feather to shrink to
            // zero, then 0.7 seconds in StartFinishStory. The finish story starts 4.2 seconds
            // later.
            LevelPageManager.Instance.PlayQuanpingRandomBigParticleAt(container.position);
            StartCoroutine(DelayCallBack(3f, delegate
            {
                Feather.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(delegate
                {
                    OnAllToolsDone();
                });
            }));
        }

        /********************工具展示**********************/
        void EnaleCurTool(string toolName)
        {
            // The name must match a child of tools that has a UIToolCompleteCheck; otherwise
            // GetComponent is called on null and throws.
            UIToolCompleteCheck tool = tools.Find(toolName).GetComponent<UIToolCompleteCheck>();
            tool.GetComponent<Image>().enabled = true;
            tool.SetTouchEnable(true);
        }

        /// <summary>
        /// curTool may be null if no child of tools has that name, but nextToolName must exist.
        /// callBack is invoked without a null check, so each caller passes one, as all callers here
        /// do.
        /// </summary>
        void ShowTool(string curToolName, string nextToolName, Action callBack = null)
        {
            Transform curTool = null;
            if (tools.Find(curToolName) != null)
            {
                curTool = tools.Find(curToolName).transform;
            }
            Transform nextTool = tools.Find(nextToolName).transform;
            CommonToolLogicManager.Instance.HandleScaleTool(curTool, nextTool, delegate
            {
                callBack();
            });
        }

        void ShowToolTip(string name)
        {
            // The hint always points at colliders[0].
            Transform target = tools.Find(name).transform;
            CollisionTriggerTool tool = target.GetComponent<CollisionTriggerTool>();
            LevelPageManager.Instance.uiController.ShowHandTip(target.transform.position, tool.colliders[0].transform.position);
        }

        /// <summary>
        /// Also reached directly by pressing A in Update.
        /// </summary>
        protected override void OnAllToolsDone()
        {
            StartCoroutine(StartFinishStory());
        }

        IEnumerator StartFinishStory()
        {
            // The 0.7 second wait comes before anything changes. The container is then hidden by
            // scaling it to zero, and the finish story is shown at full scale.
            yield return new WaitForSeconds(0.7f);
            container.transform.localScale = Vector3.zero;
            finishStory.enabled = true;
            finishStory.transform.localScale = Vector3.one;
            finishStory.StartStory();
            // Subscribed after StartStory, so OnGameDone runs when the finish story ends.
            finishStory.OnStoryEnd += OnGameDone;
        }

        protected override void OnGameDone()
        {
            // Only defers to the base class.
            base.OnGameDone();
        }

    }
}
