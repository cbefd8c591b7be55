/*
 * Drives a decorating popup where the player draws with pen colours, picks a background colour, a
 * pattern and a sticker, and can reset everything. Awake finds the UI parts under the container,
 * wires every tool button and hides the four second-level icon bars; OnShow then opens the pencil
 * bar. ShowSecondBar moves one bar into the scroll content, and Update only draws while that bar
 * is the pencil bar. Every change goes through ChangeCloseButton, which turns the close button
 * into a confirm button until ClearAll resets it. On close, a message is sent to the game view
 * controller.
 */
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class BaseDecoratePopupController : BasePopUp
{
    [HideInInspector]
    public BaseDecorateItem baseDecorateItem;
    [HideInInspector]
    public RectTransform secondContent;
    [HideInInspector]
    public RectTransform pencilIcons;
    [HideInInspector]
    public RectTransform patternIcons;
    [HideInInspector]
    public RectTransform colorIcons;
    [HideInInspector]
    public RectTransform stickerIcons;
    [HideInInspector]
    public RectTransform handTip;
    public Sprite ConfirmSprite;
    public Sprite CloseSprite;
    public int defaultBgColorIndex = 0;

    [Space]
    [Header("使用颜色路径替换颜色图片")]
    public string baseColorPath;
    [Header("使用材质更改颜色")]
    public Material colorMat;

    [Space]
    [Header("使用Pattern路径替换")]
    public string patternPath;

    [Space]
    [Header("Sticker图片路径")]
    public string stickerPath;


    private Image closeBtn;

    [Header("Message Key: [On(xxx)Done]")]
    public string messageKey = string.Empty;
    public Bone2D.Slot BGSlot;
    public Bone2D.Slot PatternSlot;
    public Bone2D.Slot StickerSlot;
    [HideInInspector]
    public bool isFinished = false;
    public int defaultPenColorIndex = -1;
    public int defaultPatternIndex = -1;

    /// <summary>
    /// Order matters: a first-bar button at position i opens secondIcons[i], so pencil, colour,
    /// pattern, sticker must match the button order.
    /// </summary>
    List<RectTransform> secondIcons = new List<RectTransform>();
    //标准画板颜色
    Color32[] penColors = new Color32[]
    {
        new Color32(254,98,51,255),new Color32(255,49,92,255),new Color32(255,137,49,255),new Color32(255,49,74,255),new Color32(192,255,51,255),
        new Color32(55,255,153,255),new Color32(63,255,253,255),new Color32(64,149,255,255),new Color32(219,62,255,255),new Color32(255,63,195,255),
        new Color32(255,138,191,255),new Color32(139,213,255,255),new Color32(255,219,139,255),new Color32(226,139,255,255),new Color32(255,140,149,255)
    };    
    /// <summary>
    /// Fifteen entries, the same count as penColors.
    /// </summary>
    HSV[] _hsvs = new HSV[] 
    {
        new HSV(0,0,1.66f),new HSV(215,0.3f,1.8f),new HSV(359,0.3f,0.3f),new HSV(238,1.28f,0.52f),new HSV(68,1.25f,2.43f),
        new HSV(0,1.25f,2.43f),new HSV(305,1.14f,2.52f),new HSV(270,1.31f,2.28f),new HSV(260,2.05f,1.84f),new HSV(255,2,1.19f),
        new HSV(215,1.11f,1.65f),new HSV(181,1.41f,1.38f),new HSV(122,1.35f,2.04f),new HSV(104,1.35f,2.03f),new HSV(0,1,1)
    };
    void Awake()
    {
        // All paths are fixed and relative to container; a missing child throws here and stops the
        // rest of Awake.
        handTip = container.Find("Content/HandUITip").GetComponent<RectTransform>();
        closeBtn =container.Find("Content/CloseBtn").GetComponent<Image>();
        var closeClick = container.Find("Content/CloseBtn").GetComponent<UITouchScale>();
        // Listeners are cleared before adding so that running this wiring again never stacks
        // duplicate handlers.
        closeClick.onTouchClick.RemoveAllListeners();

        closeClick.onTouchClick.AddListener(Close);

        baseDecorateItem = GetComponentInChildren<BaseDecorateItem>();
        secondContent = container.Find("Content/BottomUI/ScrollBar/Viewport/Content").GetComponent<RectTransform>();
        pencilIcons = container.Find("Content/SecondIcons/PencilIcons").GetComponent<RectTransform>();
        patternIcons = container.Find("Content/SecondIcons/PatternIcons").GetComponent<RectTransform>();
        colorIcons = container.Find("Content/SecondIcons/ColorIcons").GetComponent<RectTransform>();
        stickerIcons = container.Find("Content/SecondIcons/StickerIcons").GetComponent<RectTransform>();

        secondIcons.Add(pencilIcons);
        secondIcons.Add(colorIcons);
        secondIcons.Add(patternIcons);
        secondIcons.Add(stickerIcons);
        //FirstBar的UI在按下事件中，会根据顺序，替换第二栏中的内容
        ToolIconButton[] buttons = container.Find("Content/BottomUI/FirstBar").GetComponentsInChildren<ToolIconButton>();
        for (int i = 0; i < buttons.Length; i++)
        {
            // Copied into a local so each lambda keeps its own position rather than the loop's
            // final value.
            var index = i;
            var btn = buttons[i];
            btn.onClickEvent.RemoveAllListeners();
            btn.onClickEvent.AddListener(() =>
            {
                // With five first-bar buttons, positions 0 to 3 open the four bars and position 4
                // asks to clear everything.
                if (index == buttons.Length - 1)//最后一个按钮允许清除所有内容
                {
                    ClearAll();
                }
                else
                {
                    ShowSecondBar(secondIcons[index]);
                }

            });
        }
        //画笔
        ToolIconButton[] pencilButtons = pencilIcons.GetComponentsInChildren<ToolIconButton>();
        for (int i = 0; i < pencilButtons.Length; i++)
        {
            var btn = pencilButtons[i];
            btn.onClickEvent.RemoveAllListeners();
            btn.onClickEvent.AddListener(() =>
            {
                ChangePenColor(btn.gameObject);
            });
        }
        //背景颜色
        ToolIconButton[] colorButtons = colorIcons.GetComponentsInChildren<ToolIconButton>();
        for (int i = 0; i < colorButtons.Length; i++)
        {
            var btn = colorButtons[i];
            btn.onClickEvent.RemoveAllListeners();
            btn.onClickEvent.AddListener(() =>
            {
                ChangeBgColor(btn.gameObject);
            });
        }
        //背景图
        ToolIconButton[] patternButtons = patternIcons.GetComponentsInChildren<ToolIconButton>();
        for (int i = 0; i < patternButtons.Length; i++)
        {
            var btn = patternButtons[i];
            btn.onClickEvent.RemoveAllListeners();
            btn.onClickEvent.AddListener(() =>
            {
                ChangePattern(btn.gameObject);
            });
        }
        //贴纸按钮
        ToolIconButton[] stickerButtons = stickerIcons.GetComponentsInChildren<ToolIconButton>();
        for (int i = 0; i < stickerButtons.Length; i++)
        {
            var btn = stickerButtons[i];
            btn.onClickEvent.RemoveAllListeners();
            btn.onClickEvent.AddListener(() =>
            {
                AddSticker(btn.gameObject);
            });
        }
        // All bars start hidden; OnShow opens the pencil bar afterwards.
        pencilIcons.gameObject.SetActive(false);
        patternIcons.gameObject.SetActive(false);
        colorIcons.gameObject.SetActive(false);
        stickerIcons.gameObject.SetActive(false);
    }

    void ChangeCloseButton()
    {
        // Only the first edit swaps the sprite; later edits return at once until ClearAll sets
        // isFinished back to false.
        if (isFinished)
            return;
        isFinished = true;
        closeBtn.sprite = ConfirmSprite;
    }

    public void PlaySoundEvent(string path)
    {
        AudioManager.Instance.PlaySoundEffect(path);
    }

    protected override void OnUnlockContents()
    {
        UnlockToolIcons(pencilIcons);
        UnlockToolIcons(patternIcons);
        UnlockToolIcons(colorIcons);
        UnlockToolIcons(stickerIcons);
    }

    /// <summary>
    /// checkViewLoaded is assigned before the base enumerator is returned.
    /// </summary>
    protected override IEnumerator Start()
    {
        checkViewLoaded = GamePageManager.gamePageInstance.baseGameViewController;

        return base.Start();
    }

    protected override void OnStart()
    {
        base.OnStart();

    }

    protected override void OnShow()
    {
        base.OnShow();

        // The pencil bar is the default tool each time the popup is shown.
        ShowSecondBar(pencilIcons);
    }
    public void ShowSecondBar(RectTransform bar)
    {
        // The bar shown before is parked first, so secondContent holds just one bar and Update can
        // test child 0.
        ClearSecondBarContent();
        bar.gameObject.SetActive(true);
        bar.SetParent(secondContent);
        bar.localScale = Vector3.one;
        // The bar starts 30% of its width to the right and slides back to 0; a 1000-wide bar
        // starts at x = 300 and eases in over one second after a 0.1 second delay.
        bar.anchoredPosition = new Vector2(bar.sizeDelta.x * 0.3f, 0);
        // The scroll content takes the bar's width so the scroll range fits the bar.
        secondContent.sizeDelta = new Vector2(bar.sizeDelta.x, secondContent.sizeDelta.y);
        secondContent.anchoredPosition = Vector2.zero;

        bar.DOKill();
        bar.DOAnchorPosX(0, 1f).SetDelay(0.1f).SetEase(Ease.OutBack);
        // Stickers lose their colliders while drawing so strokes are not taken as sticker touches;
        // any other bar turns them back on.
        if (bar == pencilIcons)
        {
            foreach (var item in baseDecorateItem.stickerContainer.GetComponentsInChildren<Collider2D>(true))
            {
                item.enabled = false;
            }
            // After Destroy, Unity's null check on the destroyed object is false, so the hint
            // plays until its first removal and these branches are then skipped.
            if (handTip)
            {
                handTip.gameObject.SetActive(true);
                // The hand moves 300 units up and right four times, 0.85 seconds each, then
                // removes itself.
                handTip.DOAnchorPos(handTip.anchoredPosition + new Vector2(300, 300f), 0.85f).SetLoops(4).OnComplete(() =>
                {
                    Destroy(handTip.gameObject);
                });
            }
        }
        else
        {
            foreach (var item in baseDecorateItem.stickerContainer.GetComponentsInChildren<Collider2D>(true))
            {
                item.enabled = true;
            }
            if (handTip)
            {
                Destroy(handTip.gameObject);
            }
        }
    }

    void ClearSecondBarContent()
    {
        if (secondContent.childCount > 0)
        {
            // Only child 0 is moved back under this object, to (2000, 2000), and hidden.
            var oldBar = secondContent.GetChild(0) as RectTransform;
            oldBar.SetParent(transform);
            oldBar.anchoredPosition = new Vector2(2000, 2000);
            oldBar.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // Drawing is handled only while no purchase popup exists and the pencil bar is shown.
        if (IapPopUp.Instance == null && secondContent.childCount > 0 && secondContent.GetChild(0) == pencilIcons)
        {
            if (Input.GetMouseButton(0))
            {
                // Casts the pointer's world position against colliders on the UI layer; a stroke
                // continues only while the pointer is over one, and leaving them ends the stroke.
                var hits = Physics2D.OverlapPointAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), 1 << LayerMask.NameToLayer("UI"));

                if (hits == null || hits.Length == 0)
                {
                    baseDecorateItem.mainPaint.EndDraw();
                }
                else
                {
                    baseDecorateItem.mainPaint.Drawing(Input.mousePosition, null, false);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                baseDecorateItem.mainPaint.EndDraw();
            }
        }
    }

    public void ChangePenColor(GameObject go)
    {
        // The button's position among its siblings selects the colour, so pencil buttons must stay
        // in the same order as penColors.
        int index = DisplayGameObjects.GetIndexInParent(go);
        ChangePenColor(index);
    }

    void ChangePenColor(int index,bool sound = true)
    {
        ChangeCloseButton();

        baseDecorateItem.mainPaint.paintType = RenderTexturePainter.PaintType.DrawLine;
        // The index must be between 0 and 14, the range of penColors.
        baseDecorateItem.mainPaint.penColor = penColors[index];
        if(sound)
            GamePageManager.gamePageInstance.PlayRandomSound();
    }

    public void ChangeBgColor(GameObject go)
    {
        int index = DisplayGameObjects.GetIndexInParent(go);
        ChangeBgColor(index);
    }

    void ChangeBgColor(int index, bool sound = true)
    {
        ChangeCloseButton();

        // The background is switched by slot display index, the same sibling-position index as the
        // colour button.
        BGSlot.displayIndex = index;
        if (sound)
            GamePageManager.gamePageInstance.PlayRandomSound();
    }

    void ChangePattern(int index, bool sound = true)
    {
        ChangeCloseButton();

        PatternSlot.displayIndex = index;

        if (sound)
            GamePageManager.gamePageInstance.PlayRandomSound();
    }

    public void ChangePattern(GameObject go)
    {
        int index = DisplayGameObjects.GetIndexInParent(go);

        ChangePattern(index);
    }

    public void AddSticker(GameObject go)
    {
        ChangeCloseButton();
        int index = DisplayGameObjects.GetIndexInParent(go);
        // A new sticker replaces the current one, since the slot shows one display index at a
        // time.
        StickerSlot.displayIndex = index;
        GamePageManager.gamePageInstance.PlayRandomSound();
    }

    float[] RGBConvertToHSV(Color32 rgb)
    {
        float r = rgb.r;
        float g = rgb.g;
        float b = rgb.b;

        float[] hsv = new float[3];

        // Works on 0–255 channel values; only the value is scaled to 0–1 at the end.
        var max = Math.Max(r, Math.Max(g, b));
        var min = Math.Min(r, Math.Min(g, b));
        // A grey has no hue or saturation.
        if (max == min)
            return new float[] { 0, 0, max / 255f };

        // These checks are not exclusive, so when two channels tie for max the later one wins; for
        // (255,255,0) the g branch gives 2 + (0 − 255)/255 = 1, which is 60 degrees.
        if (r == max)
            hsv[0] = (g - b) / (max - min);
        if (g == max)
            hsv[0] = 2 + (b - r) / (max - min);
        if (b == max)
            hsv[0] = 4 + (r - g) / (max - min);
        // For pure red (255,0,0) the r branch gives 0, so hue 0; for pure green the g branch gives
        // 2, so hue 120.
        hsv[0] = hsv[0] * 60;
        // Negative results, from the r branch when b > g, are wrapped into 0–360.
        if (hsv[0] < 0)
            hsv[0] = hsv[0] + 360;

        hsv[1] = (max - min) / max;

        hsv[2] = max / 255f;
        return hsv;
    }

    float[] rgb2hsv(Color32 color)
    {
        int _r = color.r;
        int _g = color.g;
        int _b = color.b;
        float r, g, b;
        float h = 0;
        float s = 0;
        float v = 0;
        float[] hsv = new float[3];
        // Channels are scaled to 0–1 first, so saturation and value both come out in 0–1.
        r = _r / 255f;
        g = _g / 255f;
        b = _b / 255f;

        float min = Math.Min(r, Math.Min(g, b));
        float max = Math.Max(r, Math.Max(g, b));
        //black, gray, white    
        if (min == max)
        {
            v = min;
            hsv[0] = hsv[1] = 0;
            hsv[2] = v;
            return hsv;
        }
        // Hue is taken from the smallest channel's sector; for pure green, r is min, delta = g − b
        // = 1, index 3, so h = 60 × (3 − 1/1) = 120.
        float delta = (r == min) ? g - b : ((b == min) ? r - g : b - r);
        float index = (r == min) ? 3 : ((b == min) ? 1 : 5);

        h = 60 * (index - delta / (max - min));
        s = (max - min) / max;
        v = max;
        hsv[0] = h;
        hsv[1] = s;
        hsv[2] = v;

        return hsv;
    }

    public void ClearAll()
    {
        var alert = ConfirmPopUpController.CreateAlert();
        // Enlarges the alert text by 5 each time the alert is created.
        alert.txtInfo.fontSize += 5;
        alert.Show("Delete it?", obj =>
        {
            if (obj)
            {
                // The reset calls pass false so that only the single sound below plays.
                ChangeBgColor(defaultBgColorIndex, false);
                ChangePattern(defaultPatternIndex, false);
                // −1 clears the sticker slot.
                StickerSlot.displayIndex = -1;
                GamePageManager.gamePageInstance.PlayRandomSound();

                // The pen goes back to the first colour before the drawn canvas is wiped.
                ChangePenColor(0, false);
                baseDecorateItem.mainPaint.ClearCanvas();

                // Set directly rather than through ChangeCloseButton, which can only turn the
                // button to confirm.
                isFinished = false;
                closeBtn.sprite = CloseSprite;
            }
        });
    }
    protected override void OnClose()
    {
        base.OnClose();
        // With messageKey "Cake", the controller receives "OnCakeDone" with this popup as its
        // argument; an empty key sends nothing.
        if (!string.IsNullOrEmpty(messageKey))
            GamePageManager.gamePageInstance.baseGameViewController.SendMessage("On" + messageKey + "Done", this);
    }
    /// <summary>
    /// A plain holder for hue, saturation and value, used by the _hsvs table.
    /// </summary>
    public class HSV
    {
        public float h;
        public float s;
        public float v;
        public HSV(float _h, float _s, float _v)
        {
            h = _h;
            s = _s;
            v = _v;
        }
    }

}
