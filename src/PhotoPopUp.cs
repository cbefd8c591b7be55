/*
 * Takes a screenshot of the play area, shows it in a photo popup and lets the player save or share
 * it. Start runs as a coroutine: it pauses the game, hides the popup and captures the screen or
 * camera zone into a texture. It then shows the popup with a white flash and writes the image as a
 * JPG file. Saving uses the encoded bytes through the plugin's permission flow, while sharing
 * needs the file path, so the share buttons do nothing until Start has finished.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class PhotoPopUp : MonoBehaviour
{
    public Image mask;

    public Transform container;

    public RawImage pic;

    public RectTransform photoIn;

    public GameObject logoPrefab;

    private byte[] m_bytes;

    private string m_tempPath;

    private Rect m_rect;

    private GameObject m_camereZone;

    IEnumerator Start()
    {
        Messenger.DispatchEvent(Director.EVENT_PAUSE);
        Messenger.DispatchEvent("event_popup");

        // By default the whole screen is captured. An active object tagged CameraZone narrows the
        // capture to the area between its first two children.
        m_rect = new Rect(0, 0, Screen.width, Screen.height);
        m_camereZone = GameObject.FindGameObjectWithTag("CameraZone");
        if (m_camereZone && m_camereZone.activeSelf)
        {
            Vector3 camZoneTlPos = m_camereZone.transform.GetChild(0).position; //top left
            Vector3 camZoneBrPos = m_camereZone.transform.GetChild(1).position; //bottom right
            camZoneTlPos = Camera.main.WorldToScreenPoint(camZoneTlPos);
            camZoneBrPos = Camera.main.WorldToScreenPoint(camZoneBrPos);
            // Screen y grows upward, so the bottom edge comes from the bottom-right marker and
            // height is top minus bottom. For markers at screen (100, 900) and (700, 300), the
            // rect is x 100, y 300, 600 by 600.
            m_rect.x = camZoneTlPos.x;
            m_rect.y = camZoneBrPos.y;
            m_rect.width = camZoneBrPos.x - camZoneTlPos.x;
            m_rect.height = camZoneTlPos.y - camZoneBrPos.y;
        }
        // Keeps the photo's shape matching the captured area, for example 1080 / 1920 = 0.5625 for
        // a full portrait screen.
        pic.GetComponent<AspectRatioFitter>().aspectRatio = m_rect.width / m_rect.height;


        // The popup is scaled to zero so it does not appear in the screenshot, and it returns to
        // full size after the capture.
        transform.localScale = Vector3.zero;

        Canvas canvas = GameObject.FindGameObjectWithTag("Canvas").GetComponent<Canvas>();
        float planeDistance = canvas.planeDistance;
        // The canvas plane distance is pushed out for the capture and restored afterwards.
        // OnCameraStart and OnCameraOver are sent to any receiver on the canvas.
        canvas.planeDistance = 10000;
        canvas.SendMessage("OnCameraStart", SendMessageOptions.DontRequireReceiver);

        GameObject logo = null;
        if (!m_camereZone || !m_camereZone.activeSelf)
        {
            // The logo is added only to full-screen captures and is removed right after the pixels
            // are read.
            logo = Instantiate(logoPrefab);
            logo.transform.position = new Vector3(3000, 1000, 0);
        }
        // ReadPixels reads what has already been rendered, so the capture waits for frame ends
        // after the changes above.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Texture2D texture = Capture();
        if (logo)
        {
            Destroy(logo);
        }
        yield return new WaitForEndOfFrame();
        transform.localScale = Vector3.one;

        canvas.planeDistance = planeDistance;
        canvas.SendMessage("OnCameraOver", SendMessageOptions.DontRequireReceiver);

        // This local mask is a temporary full-canvas image that fades out as a flash and then
        // destroys itself. It is white by Image's default colour and is not the mask field.
        GameObject go = new GameObject("__temp");
        Image mask = go.AddComponent<Image>();
        mask.rectTransform.sizeDelta = new Vector2(2048, 2048);
        go.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;

        mask.DOFade(0, 0.75f).SetDelay(0.25f)
            .OnComplete(() =>
            {
                Destroy(go);
            });

        yield return new WaitForSeconds(0.1f);
        pic.texture = texture;
        // The frame around the photo grows by the photo's size.
        photoIn.sizeDelta += (pic.transform as RectTransform).sizeDelta;
        yield return new WaitForSeconds(0.1f);

        // Encoded at JPG quality 90. Saving uses these bytes, and sharing uses the file written
        // from them.
        m_bytes = texture.EncodeToJPG(90);
        m_tempPath = SaveToLocal();
    }

    void OnEnable()
    {
        // Subscriptions here and in OnDisable use the same platform test, so each add has a
        // matching remove.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            PluginManager.Instance.OnImageSaveFailed += OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed += OnShareDidFailed;
            PluginManager.Instance.OnShareDidSuccessed += OnShareDidSuccessed;
            PluginManager.Instance.OnImageSaveSuccessed += OnImageSaveSuccessed;
        }
    }

    void OnDisable()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.Android)
        {
            PluginManager.Instance.OnImageSaveFailed -= OnImageSaveFailed;
            PluginManager.Instance.OnShareDidFailed -= OnShareDidFailed;
            PluginManager.Instance.OnImageSaveSuccessed -= OnImageSaveSuccessed;
            PluginManager.Instance.OnShareDidSuccessed -= OnShareDidSuccessed;
        }
    }

    void OnShareDidSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Successefully shared.");
    }

    void OnShareDidFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog(
            "Fail to share. Please check your setting."
            );
    }

    void OnImageSaveFailed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog(
            "Fail to save. This app does not have the access to your photos or videos."
            );
    }

    void OnImageSaveSuccessed()
    {
        PluginManager.Instance.internalSDk.popAlertDialog("Saved succesfully.");
    }

    Texture2D Capture()
    {
        // The rect's sizes are truncated to whole pixels, and its pixels are copied to the
        // texture's origin. Apply uploads them so the texture can be displayed.
        Texture2D texture = new Texture2D((int)m_rect.width, (int)m_rect.height, TextureFormat.RGB24, false);
        texture.ReadPixels(m_rect, 0, 0, false);
        texture.Apply();

        return texture;
    }


    public void OnClickClose()
    {
        // Clearing enabled makes repeat taps on close and on every share button return early while
        // the popup animates away.
        if (!enabled) return;

        AudioManager.Instance.PlaySoundEffect(
            "UI/button_common",
            1f);

        AudioManager.Instance.PlaySoundEffect(
            "UI/pop_up_close",
            1f);

        enabled = false;

        container.DOScale(0f, 0.5f).SetEase(Ease.InBack);
        // The mask starts fading at 0.4 s and finishes at 0.65 s, after which the game resumes and
        // the popup is destroyed.
        mask.DOFade(0f, 0.25f).SetDelay(0.4f)
            .OnComplete(() =>
            {
                Messenger.DispatchEvent(Director.EVENT_RESUME);
                Destroy(gameObject);
            });
    }

    public void OnClickDown()
    {
        // Saving needs the bytes that the capture encodes.
        if (m_bytes == null) return;

        AudioManager.Instance.PlaySoundEffect(
            "UI/button_common",
            1f);

        // The callback is stored before the permission request and replaces any earlier one. A
        // refusal is reported as a save failure only on Android.
        PluginManager.Instance.OnPermissionAction =
            (bool value) =>
            {
                if (value)
                {
                    PluginManager.Instance.sharePlugin.SaveImage(
                    "Face Paint Party2",
                    m_bytes,
                    m_bytes.Length);
                }
                else
                {
                    if (Application.platform == RuntimePlatform.Android)
                    {
                        OnImageSaveFailed();
                    }
                }
            };
        PluginManager.Instance.RequestPermission();
    }

    public void OnClickFB()
    {
        if (!enabled) return;

        if (!string.IsNullOrEmpty(m_tempPath))
        {
            PluginManager.Instance.sharePlugin.ShareToFacebook(
                string.Empty,
                m_tempPath);
        }
    }

    public void OnClickTwitter()
    {
        if (!enabled) return;

        if (!string.IsNullOrEmpty(m_tempPath))
        {
            string url = string.Empty;
            if (!string.IsNullOrEmpty(UnlockManager.downloadLink))
            {
                url += UnlockManager.downloadLink;
            }

            PluginManager.Instance.sharePlugin.ShareToTwitter(
                "The 1920s Face Paint Party is soooo cool~~~ " + url,
                m_tempPath);
        }
    }

    public void OnClickEmail()
    {
        if (!enabled) return;

        if (!string.IsNullOrEmpty(m_tempPath))
        {
            string url = string.Empty;
            if (!string.IsNullOrEmpty(UnlockManager.downloadLink))
            {
                url += UnlockManager.downloadLink;
            }

            PluginManager.Instance.sharePlugin.ShareToEmail(
                "Face Paint Party 2",
                "The 1920s Face Paint Party is soooo cool~~~ " + url,
                m_tempPath);
        }
    }

    string SaveToLocal()
    {
        if (m_bytes != null && m_bytes.Length > 0)
        {
            if (Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsEditor)
            {
                // In the editor, dataPath ends in the Assets folder, so dropping its last six
                // characters writes the file beside it in the project folder. Devices use
                // persistentDataPath, and each capture overwrites the same screenshot.jpg.
                string screenShotPath = Application.dataPath.Substring(0, Application.dataPath.Length - 6) + "/screenshot.jpg";

                System.IO.File.WriteAllBytes(screenShotPath, m_bytes);

                return screenShotPath;
            }
            else
            {
                string screenShotPath = Application.persistentDataPath + "/screenshot.jpg";

                System.IO.File.WriteAllBytes(screenShotPath, m_bytes);

                return screenShotPath;
            }
        }

        // Returns null when nothing was encoded, which leaves the share buttons inert.
        return null;
    }


    void OnDestroy()
    {
        // The captured texture was created at runtime, so it is destroyed here to free its memory.
        Destroy(pic.texture);
        m_bytes = null;
    }
}
