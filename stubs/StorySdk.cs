// Stand-ins for the device's store, share and dialog services behind PluginManager (not here).
// Billing answers unpaid: a purchase ends cancelled and a restore finds nothing, unless a test's own
// call approves a purchase. Saving an image writes the bytes under persistentDataPath; dialogs and
// rate-us log their text; a permission request is granted.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace StorySdk
{
    public enum SkuType { InApp, Subs }

    public class IapPlugin
    {
        public event Action PurchaseStarted, PurchaseEnded;
        public event Action<string> PurchaseSucceeded, PurchaseCancelled;
        public event Action<string[]> RestoreQueried;
        readonly List<string> m_Owned = new List<string>();
        string m_Approved;

        /// <summary>For tests only: the store takes the payment for this product on its next purchase.</summary>
        public void ApprovePurchase(string productId) => m_Approved = productId;

        public void PurchaseById(string productId, SkuType type)
        {
            PurchaseStarted?.Invoke();
            if (productId == m_Approved)
            {
                m_Approved = null;
                m_Owned.Add(productId);
                PurchaseSucceeded?.Invoke(productId);
            }
            else PurchaseCancelled?.Invoke(productId);
            PurchaseEnded?.Invoke();
        }

        /// <summary>Returns what this store holds as bought.</summary>
        public void RestoreAllPurchases()
        {
            PurchaseStarted?.Invoke();
            RestoreQueried?.Invoke(m_Owned.ToArray());
            PurchaseEnded?.Invoke();
        }
    }

    public class AdsPlugin
    {
        /// <summary>The ad unit ids the native side is set up with, by ad kind name.</summary>
        public readonly Dictionary<string, string> adIds = new Dictionary<string, string>
        {
            { "BANNER", "banner-unit" },
            { "INTERTITIAL", "interstitial-unit" },
            { "REWARDED_VIDEO", "video-app,reward-placement,interstitial-placement" },
            { "CROSSPROM", "crossprom-app,crossprom-signature" },
        };
        public string GetAdId(Enum adType) => adIds.TryGetValue(adType.ToString(), out var id) ? id : string.Empty;
    }

    public class SharePlugin
    {
        public event Action ImageSaved, ImageSaveFailed, ShareSucceeded, ShareFailed;
        public event Action<bool> PermissionAnswered;

        public void RequestPermission() => PermissionAnswered?.Invoke(true);

        public void SaveImage(string album, byte[] data, int length)
        {
            try
            {
                string dir = Path.Combine(Application.persistentDataPath, album);
                Directory.CreateDirectory(dir);
                File.WriteAllBytes(Path.Combine(dir, "IMG_" + DateTime.Now.Ticks + ".jpg"), data.AsSpan(0, length).ToArray());
                ImageSaved?.Invoke();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                ImageSaveFailed?.Invoke();
            }
        }

        public void ShareToFacebook(string text, string path) => Share("Facebook", path);
        public void ShareToTwitter(string text, string path) => Share("Twitter", path);
        public void ShareToEmail(string subject, string body, string path) => Share("Email", path);
        void Share(string to, string path)
        {
            Debug.Log("[share] " + to + ": " + path);
            if (File.Exists(path)) ShareSucceeded?.Invoke(); else ShareFailed?.Invoke();
        }
    }

    public class InternalSdk
    {
        public void popAlertDialog(string message) => Debug.Log("[alert] " + message);
        public void rateUs() => Debug.Log("[rate us]");
    }
}
