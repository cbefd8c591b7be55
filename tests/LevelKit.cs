using System.Collections.Generic;
using Bone2D;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What a level scene holds: the Canvas with the level's UI controller and its HUD (buttons, hand
/// hints, the first bar of tools, the second bar and its choice groups), the GameView with the
/// level's view controller, and the level's page, which links the two. Everything is built
/// inactive; Activate wakes the canvas and the page, and the GameView stays off until the level
/// starts it, as in the scene.
/// </summary>
public class LevelKit<TPage, TView, TUI>
    where TPage : GamePageManager
    where TView : BaseGameViewController
    where TUI : BaseGameUIController
{
    public readonly GameObject canvas, gameView, pageObject;
    public readonly TPage page;
    public readonly TView view;
    public readonly TUI ui;
    public readonly Transform firstBar, secondIcons, container;
    public readonly Camera camera;

    public LevelKit()
    {
        camera = World.MainCamera();
        canvas = World.Canvas();
        canvas.SetActive(false);
        foreach (var name in new[] { "HomeBtn", "StoreBtn", "MoreBtnInGame" }) World.Child(canvas.transform, name, typeof(RectTransform));
        var book = World.Child(canvas.transform, "BookBtn", typeof(RectTransform));
        World.Child(book.transform, "Particle", typeof(ParticleSystem));
        World.Image(World.Child(canvas.transform, "HandUITip", typeof(RectTransform)).transform, "Hand");
        World.Child(canvas.transform, "HandClickTip", typeof(RectTransform));
        var left = World.Child(canvas.transform, "Left_Anchor", typeof(RectTransform));
        firstBar = World.Child(left.transform, "FirstBar", typeof(RectTransform)).transform;
        var secondBar = World.Child(left.transform, "SecondBar", typeof(RectTransform));
        var particle = World.Child(secondBar.transform, "1public", typeof(ParticleSystem));
        var secondParticle = particle.AddComponent<SecondParticle>();
        secondParticle.PosMin = World.Child(secondBar.transform, "Min", typeof(RectTransform)).transform;
        secondParticle.PosMax = World.Child(secondBar.transform, "Max", typeof(RectTransform)).transform;
        var viewport = World.Child(World.Child(secondBar.transform, "ScrollBar", typeof(RectTransform)).transform, "Viewport", typeof(RectTransform));
        var content = World.Child(viewport.transform, "Content", typeof(RectTransform));
        var close = World.Child(secondBar.transform, "CloseBtn", typeof(Image), typeof(UITouchScale));
        var scroll = secondBar.AddComponent<SecondScrollView>();
        scroll.content = content.GetComponent<RectTransform>();
        scroll.closeBtn = close.GetComponent<RectTransform>();
        secondIcons = World.Child(left.transform, "SecondIcons", typeof(RectTransform)).transform;
        ui = canvas.AddComponent<TUI>();

        gameView = new GameObject("GameView");
        gameView.SetActive(false);
        view = gameView.AddComponent<TView>();
        container = World.Child(gameView.transform, "Container").transform;
        view.container = container;
        view.bg = World.Child(gameView.transform, "BG").transform;
        view.mainArmature = World.Child<Armature>(container, "Main");

        pageObject = new GameObject("Page");
        pageObject.SetActive(false);
        page = pageObject.AddComponent<TPage>();
        page.baseGameUIController = ui;
        page.baseGameViewController = view;
        page.quanpingsmallParticle = World.Child<ParticleSystem>(pageObject.transform, "Sparkle");
    }

    /// <summary>A world-space target of a tool, with its "Arrow" hint.</summary>
    public Transform Target(string name, Vector3 position, Transform parent = null)
    {
        var go = World.Child(parent != null ? parent : container, name, typeof(BoxCollider2D));
        go.transform.position = position;
        World.Child(go.transform, "Arrow").SetActive(true);
        return go.transform;
    }

    /// <summary>A tool on the first bar, with its completion check and the targets it is dragged onto.</summary>
    public CollisionTriggerTool Tool(string name, bool clickTool, params Transform[] targets)
    {
        var go = World.Child(firstBar, name, typeof(Image), typeof(UGUIDrag));
        var check = go.AddComponent<UIToolCompleteCheck>();
        check.clickTool = clickTool;
        var tool = go.AddComponent<CollisionTriggerTool>();
        tool.colliders = System.Array.ConvertAll(targets, t => t.GetComponent<Collider2D>());
        go.GetComponent<Image>().sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));
        return tool;
    }

    /// <summary>A choice group of the second bar, named like "TableIcons", with its icons.</summary>
    public VerticalLayoutGroup Choices(string name, int count)
    {
        var group = World.Child(secondIcons, name, typeof(VerticalLayoutGroup), typeof(ToggleGroup));
        for (int i = 0; i < count; i++)
        {
            var icon = World.Child(group.transform, name + i, typeof(Image), typeof(Toggle));
            icon.GetComponent<Toggle>().group = group.GetComponent<ToggleGroup>();
            icon.AddComponent<ToolIconButton>();
        }
        return group.GetComponent<VerticalLayoutGroup>();
    }

    public void Activate()
    {
        canvas.SetActive(true);
        pageObject.SetActive(true);
        PlayerLoop.Step();
    }

    /// <summary>Drags a tool from where it stands to a world point, and lets it go.</summary>
    public void Drag(Component tool, Vector3 to, bool release = true)
    {
        var drag = tool.GetComponent<UGUIDrag>();
        var from = tool.transform.position;
        World.BeginDrag(drag, World.Pointer(from));
        for (int i = 1; i <= 5; i++)
        {
            drag.OnDrag(World.Pointer(Vector3.Lerp(from, to, i / 5f)));
            PlayerLoop.Step();
        }
        if (release) drag.OnEndDrag(World.Pointer(to));
    }
}
