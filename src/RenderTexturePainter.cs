using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Paints into a texture shown by this object's SpriteRenderer or RawImage. Drawing takes a screen
/// position and stamps the brush there, joined to the last point of the stroke until EndDraw:
/// DrawLine paints penColor, DrawTexture paints the source texture's pixels, Erase rubs back to
/// clear.
/// </summary>
public class RenderTexturePainter : MonoBehaviour
{
    public enum PaintType
    {
        DrawLine,
        DrawTexture,
        Erase,
    }

    public PaintType paintType = PaintType.DrawLine;

    public Color penColor = Color.black;

    /// <summary>
    /// The brush radius, in local units.
    /// </summary>
    public float brushSize = 0.2f;

    /// <summary>
    /// The canvas size in local units, when there is no sprite to take it from.
    /// </summary>
    public Vector2 canvasSize = new Vector2(4, 4);

    public int pixelsPerUnit = 50;

    [SerializeField]
    Texture2D m_sourceTexture;

    Texture2D m_canvas;
    Vector2 m_size;
    Vector2? m_last;
    bool m_isInited;

    public bool isInited
    {
        get { return m_isInited; }
    }

    public Texture2D canvasTexture
    {
        get { return m_canvas; }
    }

    public Vector2 CanvasSize
    {
        get { return m_size; }
    }

    /// <summary>
    /// The texture DrawTexture paints from; Erase starts from it and rubs it away.
    /// </summary>
    public Texture2D sourceTexture
    {
        get { return m_sourceTexture; }
        set
        {
            m_sourceTexture = value;
            if (m_isInited)
            {
                ClearCanvas();
            }
        }
    }

    void Start()
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        RawImage raw = GetComponent<RawImage>();
        m_size = canvasSize;
        if (sr != null && sr.sprite != null)
        {
            m_size = new Vector2(sr.sprite.rect.width, sr.sprite.rect.height) / sr.sprite.pixelsPerUnit;
        }
        else if (raw != null)
        {
            m_size = raw.rectTransform.rect.size;
        }

        m_canvas = new Texture2D(Mathf.Max(1, Mathf.RoundToInt(m_size.x * pixelsPerUnit)), Mathf.Max(1, Mathf.RoundToInt(m_size.y * pixelsPerUnit)));
        ClearCanvas();
        if (sr != null)
        {
            sr.sprite = Sprite.Create(m_canvas, new Rect(0, 0, m_canvas.width, m_canvas.height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
        }
        if (raw != null)
        {
            raw.texture = m_canvas;
        }
        m_isInited = true;
    }

    /// <summary>
    /// The point of this object's local space under a screen position.
    /// </summary>
    public Vector2 ScreenToLocal(Vector3 screenPos, Camera cam = null)
    {
        if (cam == null)
        {
            cam = Camera.main;
        }
        return transform.InverseTransformPoint(cam.ScreenToWorldPoint(screenPos));
    }

    public void Drawing(Vector3 screenPos, Camera cam = null, bool drawDot = false)
    {
        Vector2 local = ScreenToLocal(screenPos, cam);
        Vector2 p = new Vector2((local.x + m_size.x / 2) * pixelsPerUnit, (local.y + m_size.y / 2) * pixelsPerUnit);
        float radius = brushSize * pixelsPerUnit;
        if (m_last.HasValue && !drawDot)
        {
            Vector2 from = m_last.Value;
            int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(from, p) / Mathf.Max(1f, radius / 2)));
            for (int i = 1; i <= steps; i++)
            {
                Stamp(Vector2.Lerp(from, p, (float)i / steps), radius);
            }
        }
        else
        {
            Stamp(p, radius);
        }
        m_last = p;
        m_canvas.Apply();
    }

    void Stamp(Vector2 center, float radius)
    {
        int x0 = Mathf.FloorToInt(center.x - radius), x1 = Mathf.CeilToInt(center.x + radius);
        int y0 = Mathf.FloorToInt(center.y - radius), y1 = Mathf.CeilToInt(center.y + radius);
        for (int y = Mathf.Max(0, y0); y <= Mathf.Min(m_canvas.height - 1, y1); y++)
        {
            for (int x = Mathf.Max(0, x0); x <= Mathf.Min(m_canvas.width - 1, x1); x++)
            {
                if ((new Vector2(x, y) - center).sqrMagnitude > radius * radius)
                {
                    continue;
                }
                switch (paintType)
                {
                    case PaintType.DrawLine:
                        m_canvas.SetPixel(x, y, penColor);
                        break;
                    case PaintType.DrawTexture:
                        m_canvas.SetPixel(x, y, SourcePixel(x, y));
                        break;
                    case PaintType.Erase:
                        m_canvas.SetPixel(x, y, Color.clear);
                        break;
                }
            }
        }
    }

    Color SourcePixel(int x, int y)
    {
        if (m_sourceTexture == null)
        {
            return penColor;
        }
        return m_sourceTexture.GetPixel(x * m_sourceTexture.width / m_canvas.width, y * m_sourceTexture.height / m_canvas.height);
    }

    public void EndDraw()
    {
        m_last = null;
    }

    /// <summary>
    /// Takes the canvas back to its start: the source texture for Erase, clear otherwise.
    /// </summary>
    public void ClearCanvas()
    {
        m_last = null;
        for (int y = 0; y < m_canvas.height; y++)
        {
            for (int x = 0; x < m_canvas.width; x++)
            {
                m_canvas.SetPixel(x, y, paintType == PaintType.Erase && m_sourceTexture != null ? SourcePixel(x, y) : Color.clear);
            }
        }
        m_canvas.Apply();
    }
}
