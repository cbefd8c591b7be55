using UnityEngine;
using UnityEngine.UI;

/// <summary>Builds the pieces that the mini-task popup prefabs hold: drag tools and their targets.</summary>
public static class PopupKit
{
    static Sprite s_Sprite;
    public static Sprite AnySprite => s_Sprite != null ? s_Sprite : s_Sprite = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), new Vector2(0.5f, 0.5f));

    /// <summary>A popup prefab root with its container, placed at its Resources path.</summary>
    public static T Popup<T>(string path) where T : BasePopUp
    {
        var popup = World.Prefab(path, typeof(RectTransform), typeof(T)).GetComponent<T>();
        popup.container = World.Child<RectTransform>(popup.transform, "Container");
        return popup;
    }

    /// <summary>A target collider at a point, under a parent that carries the given component.</summary>
    public static Transform Target(Transform parent, string name, Vector3 position, System.Type holder = null)
    {
        var slot = holder != null ? World.Child(parent, name, holder) : World.Child(parent, name, typeof(RectTransform));
        slot.transform.localPosition = position;
        var target = World.Child(slot.transform, "Target", typeof(BoxCollider2D));
        World.Child(target.transform, "Arrow");
        return target.transform;
    }

    /// <summary>A drag tool at a point, hovering over the given targets.</summary>
    public static CollisionTriggerTool Tool(Transform parent, string name, Vector3 position, params Transform[] targets)
    {
        var go = World.Child(parent, name, typeof(RectTransform), typeof(Image), typeof(UGUIDrag));
        go.transform.localPosition = position;
        go.GetComponent<Image>().sprite = AnySprite;
        var tool = go.AddComponent<CollisionTriggerTool>();
        tool.colliders = System.Array.ConvertAll(targets, t => t.GetComponent<Collider2D>());
        return tool;
    }

    /// <summary>Wires each drag tool under the popup (whose name starts so) to its handler, as the prefab's inspector events do.</summary>
    public static void Wire(Component popup, System.Action<CollisionTriggerTool> handler, string namePrefix = "")
    {
        foreach (var tool in popup.GetComponentsInChildren<CollisionTriggerTool>(true))
        {
            if (!tool.name.StartsWith(namePrefix)) continue;
            var t = tool;
            t.onHoverCollisionsEvt.AddListener(() => handler(t));
        }
    }

    /// <summary>Drags a tool onto a world point in frames, holding it there for the given extra frames.</summary>
    public static void Drag(Component tool, Vector3 to, int hold = 0, bool release = true)
    {
        var drag = tool.GetComponent<UGUIDrag>();
        var from = tool.transform.position;
        World.BeginDrag(drag, World.Pointer(from));
        for (int i = 1; i <= 5 + hold; i++)
        {
            drag.OnDrag(World.Pointer(Vector3.Lerp(from, to, Mathf.Min(1, i / 5f)) + new Vector3(0, (i % 2) * 0.01f, 0)));
            PlayerLoop.Step();
        }
        if (release) drag.OnEndDrag(World.Pointer(to));
    }

    /// <summary>Sets a public field by name, for the popups whose prefabs hold the same fields on different classes.</summary>
    public static void Set(object target, string field, object value) => target.GetType().GetField(field).SetValue(target, value);

    /// <summary>The medicine popup: three herbs into the basket, then the pestle over the mortar.</summary>
    public static void Medicine<T>(string path) where T : BasePopUp
    {
        var popup = Popup<T>(path);
        var c = popup.container;
        Set(popup, "Mask", World.Child(c, "Mask"));
        Set(popup, "Basket", World.Child(c, "Basket").transform);
        Set(popup, "handUITip", World.Child<RectTransform>(c, "Hand"));
        Set(popup, "doneParticle", World.Child<ParticleSystem>(c, "Done"));
        Set(popup, "madicineParticle", World.Child<ParticleSystem>(c, "Dust"));
        var used = World.Child(c, "Used").transform;
        Set(popup, "UsedMadicine", used);
        var herbs = new Image[3];
        for (int i = 0; i < 3; i++)
        {
            World.Image(used, "Used" + i);
            herbs[i] = World.Image(c, "HerbIcon" + i);
            Tool(c, "Herb" + i, new Vector3(-3, i, 0), Target(c, "Spot" + i, new Vector3(3, i, 0), typeof(Image)));
        }
        Set(popup, "madicines", herbs);
        var mortar = Target(c, "Mortar", new Vector3(0, -2, 0), typeof(Image));
        mortar.parent.GetComponent<Image>().color = Color.clear;
        var pestle = Tool(c, "Pestle", new Vector3(-3, -2, 0), mortar).gameObject.AddComponent<UIToolCompleteCheck>();
        pestle.touchEnable = false;
        Set(popup, "PestleTool", pestle);
    }

    /// <summary>Plays the open medicine popup: the herbs, then the pestle until the medicine is ground.</summary>
    public static void GrindMedicine(BasePopUp popup, System.Action<CollisionTriggerTool> onHerb, System.Action<CollisionTriggerTool> onPestle)
    {
        Wire(popup, onHerb, "Herb");
        Wire(popup, onPestle, "Pestle");
        foreach (var herb in System.Linq.Enumerable.Where(popup.GetComponentsInChildren<CollisionTriggerTool>(), t => t.name.StartsWith("Herb")))
        {
            Drag(herb, herb.colliders[0].transform.position, release: false);
            PlayerLoop.Run(1.2f);
        }
        var pestle = popup.transform.Find("Container/Pestle").GetComponent<CollisionTriggerTool>();
        Drag(pestle, pestle.colliders[0].transform.position, hold: 205, release: false);
        PlayerLoop.Run(3);
    }
}
