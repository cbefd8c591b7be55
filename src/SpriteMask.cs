using UnityEngine;

/// <summary>
/// Shows the sprites under it only inside maskSize, a rect in this object's local space: the rect
/// goes to their materials as "_MaskRect" (x, y, width, height).
/// </summary>
public class SpriteMask : MonoBehaviour
{
    [SerializeField]
    Rect m_maskSize = new Rect(-0.5f, -0.5f, 1f, 1f);

    public Rect maskSize
    {
        get { return m_maskSize; }
        set
        {
            m_maskSize = value;
            Apply();
        }
    }

    protected virtual string MaskProperty
    {
        get { return "_MaskRect"; }
    }

    void Start()
    {
        Apply();
    }

    void Apply()
    {
        var rect = new Vector4(m_maskSize.x, m_maskSize.y, m_maskSize.width, m_maskSize.height);
        foreach (SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>(true))
        {
            r.material.SetVector(MaskProperty, rect);
        }
    }
}
