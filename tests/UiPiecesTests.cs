/*
 * Exercises several UI components by building their objects through the World helpers, advancing
 * simulated time with PlayerLoop and asserting on fill, scale, position, active state, sounds and
 * callbacks. Messenger events drive the progress indicator and the caption skip, while direct
 * calls, pointer events and raw mouse input drive the rest. Most setups build objects inactive,
 * wire their fields, then activate and step once so each component starts with its references in
 * place.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiPiecesTests : GameTest
{
    /// <summary>
    /// Fill and Percent sit under the background, so hiding the background hides them too. The
    /// object stays inactive until every field is set, and the final Step lets its startup run
    /// before any event is sent.
    /// </summary>
    static ProgressIndicator Indicator()
    {
        var canvas = World.Canvas();
        var go = World.Child(canvas.transform, "Progress", typeof(RectTransform));
        go.SetActive(false);
        var indicator = go.AddComponent<ProgressIndicator>();
        indicator.background = World.Image(go.transform, "BG");
        indicator.progress = World.Image(indicator.background.transform, "Fill");
        indicator.text = World.Text(indicator.background.transform, "Percent");
        go.SetActive(true);
        PlayerLoop.Step();
        return indicator;
    }

    [Fact]
    public void ProgressIndicatorFollowsItsEventsAndMarksAKeyDoneAtFull()
    {
        var indicator = Indicator();

        // The background is expected active and at full scale within 0.3 s of a show, so the show
        // animation must end by then.
        Messenger.DispatchEvent<string>(ProgressIndicator.EVENT_SHOW_PROGRESS, "soap");
        PlayerLoop.Run(0.3f);
        Assert.True(indicator.background.gameObject.activeSelf);
        Assert.Equal(Vector3.one, indicator.background.transform.localScale);

        Messenger.DispatchEvent<string, float>(ProgressIndicator.EVENT_SET_PROGRESS, "soap", 0.3f);
        PlayerLoop.Run(1);
        // The range allows the fill tween to sit just short of 0.3 after 1 s, while GetProgress is
        // expected to return the stored value exactly.
        Assert.InRange(indicator.progress.fillAmount, 0.28f, 0.3f);
        Assert.Equal(0.3f, indicator.GetProgress("soap"));

        // Reaching 1 is expected to hide the indicator and zero the fill within 2 s. A later show
        // of the same key stays hidden, so a finished key is remembered until it is cleared.
        Messenger.DispatchEvent<string, float>(ProgressIndicator.EVENT_SET_PROGRESS, "soap", 1f);
        PlayerLoop.Run(2);
        Assert.False(indicator.background.gameObject.activeSelf);
        Assert.Equal(0f, indicator.progress.fillAmount);
        Messenger.DispatchEvent<string>(ProgressIndicator.EVENT_SHOW_PROGRESS, "soap");
        PlayerLoop.Run(0.3f);
        Assert.False(indicator.background.gameObject.activeSelf);

        Messenger.DispatchEvent<string>(ProgressIndicator.EVENT_CLEAR_PROGRESS, "soap");
        Messenger.DispatchEvent<string>(ProgressIndicator.EVENT_SHOW_PROGRESS, "soap");
        PlayerLoop.Run(0.3f);
        Assert.True(indicator.background.gameObject.activeSelf);
        Messenger.DispatchEvent(ProgressIndicator.EVENT_HIDE_PROGRESS);
        PlayerLoop.Run(0.5f);
        Assert.False(indicator.background.gameObject.activeSelf);

        Messenger.DispatchEvent<string>(ProgressIndicator.EVENT_SHOW_PROGRESS, "rinse");
        Messenger.DispatchEvent<string, float>(ProgressIndicator.EVENT_SET_PROGRESS, "rinse", 0.5f);
        PlayerLoop.Run(1);
        // This is checked while rinse is on screen, so setting another key stores its value
        // without the fill being asserted. The reset of rinse is asserted with no time run, so it
        // must zero both fill and stored value at once.
        Messenger.DispatchEvent<string, float>(ProgressIndicator.EVENT_SET_PROGRESS, "soap", 0.4f);
        Assert.Equal(0.4f, indicator.GetProgress("soap"));
        Messenger.DispatchEvent<string>(ProgressIndicator.EVENT_RESET_PROGRESS, "rinse");
        Assert.Equal(0f, indicator.progress.fillAmount);
        Assert.Equal(0f, indicator.GetProgress("rinse"));

        // The background is activated by hand because no show precedes this event. Halfway
        // through, the fill is expected between 0.3 and 0.79 on its way from 0.2 toward 0.8, and
        // the indicator is hidden again by 1.5 s.
        indicator.background.gameObject.SetActive(true);
        Messenger.DispatchEvent<float, float, float>(ProgressIndicator.EVENT_ANIMATION_PROGRESS, 0.2f, 0.8f, 1f);
        PlayerLoop.Run(0.5f);
        Assert.InRange(indicator.progress.fillAmount, 0.3f, 0.79f);
        PlayerLoop.Run(1f);
        Assert.False(indicator.background.gameObject.activeSelf);
    }

    /// <summary>
    /// The child names HeadIcon, TextBG and Text, with Text nested under TextBG, make up the
    /// bubble. NewMessageBox is added only after those children exist.
    /// </summary>
    static void Bubble(string path)
    {
        var bubble = World.Prefab(path, typeof(RectTransform));
        World.Image(bubble.transform, "HeadIcon");
        World.Text(World.Image(bubble.transform, "TextBG").transform, "Text");
        bubble.AddComponent<NewMessageBox>();
    }

    [Fact]
    public void ChatAddsOneVoicedMessagePerTapAndFinishesAfterTheLast()
    {
        // Each voice lasts 1 s, so the 1.1 s runs below outlast one message's sound.
        World.Sound("Vo/m1", 1);
        World.Sound("Vo/m2", 1);
        Bubble("MessageSend");
        Bubble("MessageRecieve");
        var canvas = World.Canvas();
        var go = World.Child(canvas.transform, "Chat", typeof(RectTransform));
        go.SetActive(false);
        var mask = World.Child(go.transform, "Mask", typeof(Image), typeof(UITouchScale));
        var content = World.Child<RectTransform>(mask.transform, "Content");
        var view = go.AddComponent<MessageView>();
        view.handClickTip = World.Child<RectTransform>(go.transform, "Hand");
        // A header and two rows; the assertion on the second child expects the second row's
        // message to come from the MessageRecieve prefab.
        view.messageCsv = new TextAsset("role,voice,text\n1,Vo/m1,Hello there\n2,Vo/m2,Hi\n");
        bool finished = false;
        view.OnMessageFinished.AddListener(() => finished = true);
        go.SetActive(true);
        PlayerLoop.Step();

        view.StartMessage();
        PlayerLoop.Step();
        Assert.True(mask.GetComponent<Image>().raycastTarget);
        mask.GetComponent<UITouchScale>().OnPointerClick(new PointerEventData(EventSystem.current));
        // The mask's raycastTarget gates taps. It is on while waiting, off as soon as a message
        // starts and on again once its voice ends, so a tap during a message is not taken.
        Assert.False(mask.GetComponent<Image>().raycastTarget);
        Assert.Equal(1, content.childCount);
        Assert.NotNull(content.GetChild(0).GetComponent<NewMessageBox>());
        Assert.True(World.Playing("Vo/m1"));
        PlayerLoop.Run(1.1f);
        // The text is only checked after the voice has ended, so it need not be complete right
        // after the tap.
        Assert.Equal("Hello there", content.GetChild(0).GetComponent<NewMessageBox>().messageText.text);
        Assert.True(mask.GetComponent<Image>().raycastTarget);
        Assert.False(finished);

        // The second tap calls the handler directly instead of going through the mask.
        // OnMessageFinished fires only after the last row's voice ends.
        view.OnMessageViewClick();
        Assert.Equal("MessageRecieve(Clone)", content.GetChild(1).name);
        PlayerLoop.Run(1.1f);
        Assert.True(finished);
    }

    [Fact]
    public void VoiceShowsItsCaptionCallsBackWhenItEndsAndASkipEndsItEarly()
    {
        // Both clips last 2 s.
        World.Sound("Vo/1", 2);
        World.Sound("Vo/2", 2);
        var caption = World.Child(World.Canvas().transform, "Caption", typeof(RectTransform)).AddComponent<BottomText>();
        caption.text = World.Text(caption.transform, "Text");
        int done = 0;

        // After 2.5 s the 2 s clip has ended, so the callback has run once and the caption is
        // expected to be empty again.
        AudioHelper.Instance.PlaySoundEffectWithText("Vo/1", "Look!", true, () => done++);
        PlayerLoop.Run(0.5f);
        Assert.Equal("Look!", caption.text.text);
        Assert.True(World.Playing("Vo/1"));
        PlayerLoop.Run(2);
        Assert.Equal(1, done);
        Assert.Equal(string.Empty, caption.text.text);

        AudioHelper.Instance.PlaySoundEffectWithText("Vo/2", "Again", false, () => done++);
        PlayerLoop.Run(0.5f);
        // Skipping is asserted with no time run, so the callback must run at once and the sound
        // stop. Running on for 3 s must not call it a second time.
        Messenger.DispatchEvent("EVENT_SKIP_TEXT");
        Assert.Equal(2, done);
        Assert.False(World.Playing("Vo/2"));
        PlayerLoop.Run(3);
        Assert.Equal(2, done);

        // Replaying Vo/1 after 1 s drops the first callback: at 2.5 s, past the first clip's end,
        // done is still 2. Only the second fires, 2 s after its start, giving 2 + 10 = 12.
        AudioHelper.Instance.PlaySoundEffectWithText("Vo/1", "Look!", true, () => done++);
        PlayerLoop.Run(1);
        AudioHelper.Instance.PlaySoundEffectWithText("Vo/1", "Look!", true, () => done += 10);
        PlayerLoop.Run(1.5f);
        Assert.Equal(2, done);
        Assert.True(World.Playing("Vo/1"));
        PlayerLoop.Run(1);
        Assert.Equal(12, done);
    }

    [Fact]
    public void EffectsSlideInFromTheScreenEdgesAndOutAgain()
    {
        // A main camera is made before the screen edge is read.
        World.MainCamera();
        var left = Native2dScreenUtil.GetScreenMiddleLeft();

        var button = new GameObject("Button");
        button.transform.position = new Vector3(-3, 0, 0);
        var effect = button.AddComponent<UIEffect>();
        effect.targetType = UIEffect.TargetType.LEFT;
        effect.targetOffset = new Vector2(1, 0);
        effect.appearOffset = 2;
        bool shownEnd = false;
        effect.callBack.onDidShow.AddListener(() => shownEnd = true);
        PlayerLoop.Step();
        // The asserts fit a shown x of left.x + targetOffset.x = left.x + 1 and a hidden x
        // appearOffset (2) further left, left.x − 1. After one step the starting −3 is replaced by
        // that hidden x.
        Assert.Equal(left.x - 1, button.transform.position.x, 3);

        effect.show();
        PlayerLoop.Run(0.6f);
        Assert.True(shownEnd);
        Assert.Equal(left.x + 1, button.transform.position.x, 3);
        // Disappearing is expected to slide back to the hidden x and deactivate the object within
        // 0.6 s.
        effect.disAppear();
        PlayerLoop.Run(0.6f);
        Assert.Equal(left.x - 1, button.transform.position.x, 3);
        Assert.False(button.activeSelf);

        var sign = new GameObject("Sign");
        sign.SetActive(false);
        sign.AddComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
        var slide = sign.AddComponent<AppearInOutScreen>();
        sign.SetActive(true);
        PlayerLoop.Step();
        slide.show();
        PlayerLoop.Run(1.5f);
        // Sprite.Create defaults to 100 pixels per unit, so the 100-pixel sprite is 1 unit wide
        // and its centre rests 0.5 right of the screen's left edge.
        Assert.Equal(Native2dScreenUtil.GetScreenBottomLeft().x + 0.5f, sign.transform.position.x, 3);
        Assert.True(slide.isShowEnd);
        slide.hide(false);
        PlayerLoop.Run(1.5f);
        Assert.True(sign.transform.position.x < Native2dScreenUtil.GetScreenBottomLeft().x);
        Assert.False(sign.activeSelf);

        sign.SetActive(true);
        // With appearIndicate set, a hide 0.2 s into a show must still end inactive. At 0.75 s
        // into a full show the scale is expected above 1.02, and after another hide and show it is
        // back near 1 at 0.5 s.
        slide.appearIndicate = true;
        slide.show();
        PlayerLoop.Run(0.2f);
        slide.hide(false);
        PlayerLoop.Run(1.5f);
        Assert.False(sign.activeSelf);
        sign.SetActive(true);
        slide.show();
        PlayerLoop.Run(0.75f);
        Assert.True(sign.transform.localScale.x > 1.02f);
        slide.hide(false);
        PlayerLoop.Run(1.5f);
        sign.SetActive(true);
        slide.show();
        PlayerLoop.Run(0.5f);
        Assert.Equal(1f, sign.transform.localScale.x, 2);
    }

    [Fact]
    public void LogoAndMoreGamesAnswerATapWithABounce()
    {
        World.MainCamera();
        World.Sound("button", 0.2f);
        var logo = new GameObject("Logo").AddComponent<LogoController>();
        PlayerLoop.Step();
        // The tap is expected to disable the logo at once and play the button sound. Its scale is
        // off one at 0.2 s and back to one, with the logo re-enabled, by 0.7 s.
        logo.OnPointerClick(new PointerEventData(EventSystem.current));
        Assert.False(logo.enabled);
        Assert.True(World.Playing("button"));
        PlayerLoop.Run(0.2f);
        Assert.NotEqual(Vector3.one, logo.transform.localScale);
        PlayerLoop.Run(0.5f);
        Assert.True(logo.enabled);
        Assert.Equal(Vector3.one, logo.transform.localScale);

        var more = new GameObject("More");
        more.AddComponent<BoxCollider2D>();
        more.AddComponent<MoreGameAnim>();
        PlayerLoop.Step();
        // MoreGameAnim is driven by raw mouse input over its collider at the origin, pressed for
        // one frame and then released. Its scale is expected above 1 at 0.15 s and settled at 1 by
        // 0.65 s.
        Input.mousePosition = Camera.main.WorldToScreenPoint(Vector3.zero);
        Input.SetMouseButton(0, true);
        PlayerLoop.Step();
        Input.SetMouseButton(0, false);
        PlayerLoop.Run(0.15f);
        Assert.True(more.transform.localScale.x > 1);
        PlayerLoop.Run(0.5f);
        Assert.Equal(1f, more.transform.localScale.x, 3);
    }
}
