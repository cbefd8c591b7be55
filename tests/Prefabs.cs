using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs that the store, the dialogs and the locks load from Resources, with what their jobs touch.
/// </summary>
public static class Prefabs
{
    public static ConfirmPopUpController Confirm(string path)
    {
        var root = World.Prefab(path, typeof(RectTransform));
        var dialog = root.AddComponent<ConfirmPopUpController>();
        dialog.mask = World.Image(root.transform, "Mask");
        dialog.container = World.Child<RectTransform>(root.transform, "Container");
        dialog.txtInfo = World.Text(dialog.container, "Info");
        return dialog;
    }

    static Button Buy(Transform parent, string name) => World.Child(parent, name, typeof(Image), typeof(Button)).GetComponent<Button>();

    /// <summary>The store, or the mini store with the video button.</summary>
    public static IapPopUp Store(string path, IapPopUp.IapShopType type = IapPopUp.IapShopType.All)
    {
        var store = World.Prefab(path, typeof(RectTransform), typeof(IapPopUp)).GetComponent<IapPopUp>();
        store.shopType = type;
        store.container = World.Child<RectTransform>(store.transform, "Container");
        store.btnFullVersion = Buy(store.container, "FullVersion");
        store.btnAllContent = Buy(store.container, "AllContent");
        store.btnAllLevel = Buy(store.container, "AllLevel");
        store.btnNoAds = Buy(store.container, "NoAds");
        store.btnRestore = Buy(store.container, "Restore");
        store.btnVideo = Buy(store.container, "Video");
        return store;
    }

    public static void IconParticle() => World.Prefab("IconParticle", typeof(ParticleSystem));

    /// <summary>The scene lock's overlay: a mask and the lock button.</summary>
    public static ScenLockedController SceneLock()
    {
        var root = World.Prefab("ScenLocked", typeof(RectTransform));
        var sceneLock = root.AddComponent<ScenLockedController>();
        sceneLock.mask = World.Image(root.transform, "Mask");
        sceneLock.lockBtn = World.Child(root.transform, "Lock", typeof(Image), typeof(Button)).transform;
        return sceneLock;
    }
}
