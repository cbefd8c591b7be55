/*
 * Captures a region of renderCamera's view into a Texture2D. Capture first moves each target onto
 * the screenShotLayer layer. CaptureArea then picks the screen rectangle, renders the camera into
 * a transparent screen-sized RenderTexture and reads the rectangle out. It hands the result to
 * every assigned sprite renderer and painter, scaling them on the first capture only.
 * CaculateTransparentPercent measures how many visible pixels a capture holds compared with the
 * first capture made under the same key.
 */
using UnityEngine;
using System.Collections.Generic;
[ExecuteInEditMode]
public class ScreenCaptureRect : MonoBehaviour
{
    public Camera renderCamera;
    public GameObject m_camereZone;
    public RenderTexturePainter outPutPainter;
    public SpriteRenderer outPutSprite;
    public RenderTexturePainter[] outPutPainters;
    public SpriteRenderer[] outPutSprites;
    protected SpriteRenderer defaultRender;
    public Vector2 captureOffset = Vector2.zero;
    public Vector2 captureSize = new Vector2(0.5f, 0.5f);
    public Transform[] captureList;
    /// <summary>
    /// Working target list, seeded from captureList in Start and extended by AddCaptureTarget.
    /// </summary>
    protected List<Transform> _captureList = new List<Transform>();
    protected List<int> _captureListLayer = new List<int>();
    public string screenShotLayer = "ScreenShot";
    protected Dictionary<string, int> _alphaDic = new Dictionary<string, int>();
    // The texture and sprites of the last capture, released when the next capture replaces them.
    protected List<Object> _lastCapture = new List<Object>();
    /// <summary>
    /// Set after the first capture so outputs are scaled only once; ClearAllCaptureTarget resets
    /// it.
    /// </summary>
    private bool scaleOnce = false;
    void Start()
    {
        if (captureList != null)
        {
            _captureList = new List<Transform>(captureList);
        }
    }

    public void AddCaptureTarget(Transform target)
    {
        _captureList.Add(target);
    }

    public void ClearAllCaptureTarget()
    {
        this.scaleOnce = false;
        _captureList.Clear();
    }


    public Texture2D Capture()
    {
        if (_captureList.Count == 0)
        {
            return null;
        }
        _captureListLayer.Clear();
        for (int i = 0; i < _captureList.Count; i++)
        {
            Transform obj = _captureList[i];
            // Only each target's own layer is saved; the restore below writes that one value back
            // over the target and all its descendants.
            _captureListLayer.Add(obj.gameObject.layer);
            // Moves every target and its descendants onto the screenShotLayer just for this
            // render, then restores them below.
            setLayer(obj, LayerMask.NameToLayer(screenShotLayer));
        }
        // Rendering happens while the targets sit on the capture layer, and they are restored
        // right after.
        Texture2D tex = this.CaptureArea();
        for (int i = 0; i < _captureList.Count; i++)
        {
            Transform obj = _captureList[i];
            setLayer(obj, _captureListLayer[i]);
        }
        return tex;
    }

    /// <summary>
    /// The first call for a key stores its count of pixels with alpha above 0.001 as a baseline and
    /// returns 1. Later calls return the current count over that baseline, e.g. 500 against 2000
    /// gives 0.25.
    /// </summary>
    public float CaculateTransparentPercent(string key)
    { 
        Texture2D tex = this.Capture();
        // With no capture targets nothing is drawn.
        if (tex == null)
        {
            return 0;
        }
        Color[] colors =  tex.GetPixels();
        int alphaCount = 0;
        for (int i = 0; i < colors.Length; i++)
        {
            Color c = colors[i];
            if (c.a > 0.001f) {
                alphaCount += 1;
            }
        }

        if (!_alphaDic.ContainsKey(key))
        {
            _alphaDic[key] = alphaCount;
            Debug.Log("alphaCount: " + alphaCount);
            return 1;
        }else{
            Debug.Log("alphaCount: " + alphaCount);
            return (float)alphaCount / _alphaDic[key];
        }
    }
    /// <summary>
    /// Dropping a key makes its next measurement a new baseline.
    /// </summary>
    public void ClearTransparentPercent(string key) { 
        this._alphaDic.Remove(key);
    }
    public void ClearAllTransparentPercent() { 
        this._alphaDic.Clear();
        this._alphaDic = new Dictionary<string, int>();
    }

    private void setLayer(Transform parent, int index)
    {
        parent.gameObject.layer = index;
        for (var i = 0; i < parent.childCount; i++)
        {
            Transform item = parent.GetChild(i);
            item.gameObject.layer = index;
            this.setLayer(item, index);
        }
    }

    Texture2D CaptureArea()
    {

        // captureSize is in world units, scaled by 100 to pixels. The default 0.5 gives a 50 by 50
        // pixel area centred on this object's screen position and shifted by captureOffset pixels.
        Vector2 captureSizePixel = captureSize *100;
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        if (m_camereZone &&  m_camereZone.activeSelf)
        {
            //计算截图区域
            Vector3 v1 = m_camereZone.transform.GetChild(0).position; //左下角
            Vector3 v2 = m_camereZone.transform.GetChild(1).position; //右上角

            // The two corner children, projected into screen space, span the rectangle.
            v1 = renderCamera.WorldToScreenPoint(v1);
            v2 = renderCamera.WorldToScreenPoint(v2);
            rect.x = v1.x;
            rect.y = v1.y;
            rect.width = v2.x - v1.x;
            rect.height = v2.y - v1.y;
        }
        else {
            Vector3 pos3 = renderCamera.WorldToScreenPoint(this.transform.position);
            rect.x = pos3.x - captureSizePixel.x / 2 + captureOffset.x;
            rect.y = pos3.y - captureSizePixel.y / 2 + captureOffset.y;

            rect.size = captureSizePixel;
        }

        // The previous texture and sprites are destroyed only here, so outputs keep showing the
        // last capture until this one replaces it.
        foreach (Object item in _lastCapture)
        {
            DestroyImmediate(item);
        }
        _lastCapture.Clear();
        Texture2D tex = CaptureCamera(renderCamera, rect);
        _lastCapture.Add(tex);
        if (outPutSprites != null)
        {
            // One sprite, with a centred pivot and 100 pixels per unit, is shared by all
            // outPutSprites; outPutSprite gets a sprite of its own.
            Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            _lastCapture.Add(sprite);
            foreach (SpriteRenderer item in outPutSprites)
            {
                item.sprite = sprite;
                if (!this.scaleOnce)
                    ScaleToScreen(item.transform);
            }
        }
        if (outPutSprite != null)
        {
            Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f, 100);
            _lastCapture.Add(sprite);
            outPutSprite.sprite = sprite;
            if (!this.scaleOnce)
                ScaleToScreen(outPutSprite.transform);
        }

        // As with the single painter, every capture hands the painters the new texture.
        if (outPutPainters != null)
        {
            foreach (RenderTexturePainter item in outPutPainters)
            {
                item.sourceTexture = tex;
                if (!this.scaleOnce)
                    ScaleToScreen(item.transform);
            }
        }
        if (outPutPainter != null)
        {
            outPutPainter.sourceTexture = tex;
            if (!this.scaleOnce)
                ScaleToScreen(outPutPainter.transform);
        }
        this.scaleOnce = true;
        return tex;
    }

    /// <summary>
    /// Scales an output so one capture pixel covers one screen pixel. The factor is
    /// Native2dScreenUtil.GetScreenWidth() * 100 / Screen.width; e.g. 20 * 100 / 1000 multiplies
    /// the scale by 2.
    /// </summary>
    void ScaleToScreen(Transform output)
    {
        Vector3 scale = output.localScale;
        scale.x *= Native2dScreenUtil.GetScreenWidth() * 100 / Screen.width;
        scale.y *= Native2dScreenUtil.GetScreenHeight() * 100 / Screen.height;
        output.localScale = scale;
    }

    Texture2D CaptureCamera(Camera camera, Rect rect)
    {

        {
            Rect rec = new Rect();
            rec.size = new Vector2(Screen.width, Screen.height);
            // Sized to the full screen so the screen-space rectangle can be read straight from it.
            RenderTexture rt = new RenderTexture((int)rec.width, (int)rec.height, 0);
            Graphics.SetRenderTarget(rt);

            // Graphics.SetRenderTarget above makes this clear land in rt; the clear colour has
            // alpha 0, the value CaculateTransparentPercent treats as empty.
            GL.Clear(true, true, new Color(1, 1, 1, 0));
            RenderTexture.active = null;

            camera.targetTexture = rt;
            camera.Render();
            // ReadPixels copies from the active RenderTexture, so rt is made active only after
            // rendering and is reset before it is destroyed.
            RenderTexture.active = rt;


            Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);
            screenShot.ReadPixels(rect, 0, 0, false);
            screenShot.Compress(false);
            screenShot.Apply();

            camera.targetTexture = null;
            RenderTexture.active = null;
            DestroyImmediate(rt);
            return screenShot;
        }

    }
    Texture2D Capture(Rect rect)
    {

        Texture2D screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.ARGB32, false);
        screenShot.ReadPixels(rect, 0, 0, false);
        screenShot.Apply();
        return screenShot;
    }
}
