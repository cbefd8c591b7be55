/*
 * Drives the decorate popup from opening to closing. It builds the popup prefab with its bars of
 * tool icons, a paintable item and three slots, then shows it. It checks that the bar buttons set
 * the pen colour, pattern and sticker, that a press paints the canvas, that clearing after a
 * confirm resets everything, and that closing destroys the popup. Icons and Slot build the
 * repeated pieces under the names the test later finds by path or index. Each step relies on the
 * state the previous one left.
 */
using System.Linq;
using Bone2D;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using L1 = Level1;

public class DecorateTests : GameTest
{
    /// <summary>
    /// Handlers get this event by direct calls such as OnPointerClick, with no raycast, so only the
    /// event system must exist.
    /// </summary>
    static PointerEventData Click() => new PointerEventData(EventSystem.current);

    /// <summary>
    /// Makes a RectTransform bar with count children, each an Image with a ToolIconButton, named
    /// name plus index. For example, ("FirstBar", 5) gives FirstBar0 to FirstBar4. The bar is
    /// returned so callers can pick a button with GetChild.
    /// </summary>
    static Transform Icons(Transform parent, string name, int count)
    {
        var bar = World.Child(parent, name, typeof(RectTransform)).transform;
        for (int i = 0; i < count; i++) World.Child(bar, name + i, typeof(Image)).AddComponent<ToolIconButton>();
        return bar;
    }

    /// <summary>
    /// A Slot with three SpriteRenderer children; the displayIndex values asserted later are 0 to
    /// 2, or -1.
    /// </summary>
    static Slot Slot(Transform parent, string name)
    {
        var slot = World.Child<Slot>(parent, name);
        for (int i = 0; i < 3; i++) World.Child(slot.transform, name + i, typeof(SpriteRenderer));
        return slot;
    }

    [Fact]
    public void BoardBarsSetPenColourPatternAndStickerDrawClearAndReportWhenClosed()
    {
        // The popup opens over a Level 1 page that has been activated and sent OnLoadingRemoved.
        var kit = new LevelKit<L1.LevelPageManager, L1.GameViewController, L1.GameUIController>();
        kit.view.startStory = World.Child<L1.LevelStartStory>(kit.gameView.transform, "StartStory");
        kit.Activate();
        kit.page.SendMessage("OnLoadingRemoved");
        // The clear button asks for confirmation, so this confirm prefab must exist before it is
        // pressed.
        Prefabs.Confirm("ConfirmPopUp");
        var board = World.Prefab("DecoratePopup", typeof(RectTransform), typeof(BaseDecoratePopupController)).GetComponent<BaseDecoratePopupController>();
        board.container = World.Child<RectTransform>(board.transform, "Container");
        var content = World.Child(board.container, "Content", typeof(RectTransform)).transform;
        World.Child(content, "HandUITip", typeof(RectTransform));
        World.Child(content, "CloseBtn", typeof(Image), typeof(UITouchScale));
        var bottom = World.Child(content, "BottomUI", typeof(RectTransform)).transform;
        World.Child(World.Child(World.Child(bottom, "ScrollBar", typeof(RectTransform)).transform, "Viewport", typeof(RectTransform)).transform, "Content", typeof(RectTransform));
        Icons(bottom, "FirstBar", 5);
        var second = World.Child(content, "SecondIcons", typeof(RectTransform)).transform;
        Icons(second, "PencilIcons", 3);
        Icons(second, "ColorIcons", 3);
        var patterns = Icons(second, "PatternIcons", 3);
        // The third pattern icon is IAP-locked, so its shown copy carries a lockImg child until
        // event_unlock_content.
        var locked = patterns.GetChild(2).GetComponent<ToolIconButton>();
        locked.lockType = ToolIconButton.LockType.Iap;
        locked.iapUnlockSprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        Icons(second, "StickerIcons", 3);
        var item = World.Child(board.container, "Item", typeof(BaseDecorateItem)).transform;
        World.Child(item, "StickerContainer");
        World.Child(item, "BaseDisplay", typeof(SpriteRenderer));
        World.Child(item, "Pattern", typeof(SpriteRenderer));
        var paint = World.Child(item, "Paint", typeof(SpriteRenderer));
        // A 200x200 sprite with a centred pivot, a 2x2 collider on the UI layer and the painter,
        // so a press at the world origin lands on the centre of the canvas.
        paint.GetComponent<SpriteRenderer>().sprite = Sprite.Create(new Texture2D(200, 200), new Rect(0, 0, 200, 200), new Vector2(0.5f, 0.5f));
        paint.AddComponent<RenderTexturePainter>();
        paint.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        paint.layer = LayerMask.NameToLayer("UI");
        board.BGSlot = Slot(item, "BG");
        board.PatternSlot = Slot(item, "PatternSlot");
        board.StickerSlot = Slot(item, "Sticker");
        board.CloseSprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        board.ConfirmSprite = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero);
        board.messageKey = "Paint";
        var logs = World.Logs();

        // From here on every check reads the returned popup; after 2.5 seconds of opening, the
        // pencil bar is first in secondContent.
        var shown = BasePopUp.Show<BaseDecoratePopupController>("DecoratePopup");
        PlayerLoop.Run(2.5f);
        Assert.Same(shown.pencilIcons, shown.secondContent.GetChild(0));

        // Pencil icon 2 sets the pen to Color32 (255, 137, 49), which is about (1, 0.54, 0.19) as
        // a Color, and turns the close button's sprite into ConfirmSprite.
        shown.pencilIcons.GetChild(2).GetComponent<ToolIconButton>().OnPointerClick(Click());
        var painter = shown.baseDecorateItem.mainPaint;
        Assert.Equal((Color)new Color32(255, 137, 49, 255), painter.penColor);
        Assert.Same(shown.ConfirmSprite, shown.transform.Find("Container/Content/CloseBtn").GetComponent<Image>().sprite);
        // One frame with the button down over the origin and one with it up; the canvas pixel at
        // (width/2, height/2) then holds the pen colour.
        Input.mousePosition = Camera.main.WorldToScreenPoint(Vector3.zero);
        Input.SetMouseButton(0, true);
        PlayerLoop.Step();
        Input.SetMouseButton(0, false);
        PlayerLoop.Step();
        var canvas = painter.canvasTexture;
        Assert.Equal(painter.penColor, canvas.GetPixel(canvas.width / 2, canvas.height / 2));

        var firstBar = shown.transform.Find("Container/Content/BottomUI/FirstBar");
        // First bar buttons 1, 2 and 3 bring the colour, pattern and sticker bars to the front;
        // button 4 clears.
        firstBar.GetChild(1).GetComponent<ToolIconButton>().OnPointerClick(Click());
        Assert.Same(shown.colorIcons, shown.secondContent.GetChild(0));
        shown.colorIcons.GetChild(1).GetComponent<ToolIconButton>().OnPointerClick(Click());
        firstBar.GetChild(2).GetComponent<ToolIconButton>().OnPointerClick(Click());
        PlayerLoop.Step();
        shown.patternIcons.GetChild(0).GetComponent<ToolIconButton>().OnPointerClick(Click());
        var lockedCopy = shown.patternIcons.GetChild(2);
        Assert.NotNull(lockedCopy.Find("lockImg"));
        Messenger.DispatchEvent("event_unlock_content");
        PlayerLoop.Step();
        Assert.Null(lockedCopy.Find("lockImg"));
        firstBar.GetChild(3).GetComponent<ToolIconButton>().OnPointerClick(Click());
        shown.stickerIcons.GetChild(2).GetComponent<ToolIconButton>().OnPointerClick(Click());
        // Colour choice 1, pattern choice 0 and sticker choice 2 show up as display indices 1, 0
        // and 2.
        Assert.Equal(new[] { 1, 0, 2 }, new[] { shown.BGSlot.displayIndex, shown.PatternSlot.displayIndex, shown.StickerSlot.displayIndex });

        // After the confirm's YES, the background returns to 0, pattern and sticker go to -1 and
        // the centre pixel is transparent, yet the popup is not finished.
        firstBar.GetChild(4).GetComponent<ToolIconButton>().OnPointerClick(Click());
        PlayerLoop.Run(1.5f);
        ConfirmPopUpController.instance.OnClickYES();
        PlayerLoop.Run(2);
        Assert.Equal(new[] { 0, -1, -1 }, new[] { shown.BGSlot.displayIndex, shown.PatternSlot.displayIndex, shown.StickerSlot.displayIndex });
        Assert.Equal(Color.clear, canvas.GetPixel(canvas.width / 2, canvas.height / 2));
        Assert.False(shown.isFinished);

        // Closing destroys the popup within 3 seconds, and == null is true through Unity's
        // destroyed-object equality. No object receives OnPaintDone, so the log records it.
        shown.transform.Find("Container/Content/CloseBtn").GetComponent<UITouchScale>().OnPointerClick(Click());
        PlayerLoop.Run(3);
        Assert.True(shown == null);
        Assert.Contains("SendMessage OnPaintDone has no receiver!", logs);
    }
}
