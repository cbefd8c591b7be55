/*
 * Check points are worked out on first use and then kept for good, and covered indices build up in
 * a set, so going over a point again adds nothing. Each Drawing call tests a segment from the
 * previous position, so points between two frames still count.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Measures how much of an area a painter's strokes cover: Drawing marks the check points under the
/// brush, and Progress is the share marked. The points come from checkData, or else a grid over the
/// painter's canvas at the brush's spacing.
/// </summary>
[RequireComponent(typeof(RenderTexturePainter))]
public class PaintCompleteChecker : MonoBehaviour
{
    public ScribbleCheckData checkData;

    RenderTexturePainter m_painter;
    List<Vector2> m_points;
    HashSet<int> m_covered = new HashSet<int>();
    Vector2? m_last;

    public float Progress
    {
        // For example, 30 covered out of 120 points gives 0.25; an empty list gives 0 rather than
        // dividing by zero.
        get { return Points.Count == 0 ? 0f : (float)m_covered.Count / Points.Count; }
    }

    RenderTexturePainter Painter
    {
        get
        {
            if (m_painter == null)
            {
                m_painter = GetComponent<RenderTexturePainter>();
            }
            return m_painter;
        }
    }

    List<Vector2> Points
    {
        get
        {
            if (m_points == null)
            {
                m_points = checkData != null ? checkData.checkPoints : Grid();
            }
            return m_points;
        }
    }

    List<Vector2> Grid()
    {
        var points = new List<Vector2>();
        Vector2 size = Painter.CanvasSize;
        // The 0.01 floor keeps the loops moving when brushSize is zero or negative. With a 4×4
        // canvas and step 0.2, x runs from -1.9 to 1.9, giving 20 points per row and 400 in all.
        float step = Mathf.Max(0.01f, Painter.brushSize);
        for (float y = -size.y / 2 + step / 2; y < size.y / 2; y += step)
        {
            for (float x = -size.x / 2 + step / 2; x < size.x / 2; x += step)
            {
                points.Add(new Vector2(x, y));
            }
        }
        return points;
    }

    public void Drawing(Vector3 screenPos, Camera cam = null)
    {
        Vector2 p = Painter.ScreenToLocal(screenPos, cam);
        // On the first call of a stroke the segment has zero length, so the test becomes a circle
        // around p.
        Vector2 from = m_last.HasValue ? m_last.Value : p;
        for (int i = 0; i < Points.Count; i++)
        {
            if (DistanceToSegment(Points[i], from, p) <= Painter.brushSize)
            {
                m_covered.Add(i);
            }
        }
        m_last = p;
    }

    public void EndDraw()
    {
        m_last = null;
    }

    static float DistanceToSegment(Vector2 point, Vector2 a, Vector2 b)
    {
        Vector2 ab = b - a;
        // t is the projection onto the segment clamped to 0..1, and a segment of near-zero length
        // falls back to a.
        float t = ab.sqrMagnitude < 1e-8f ? 0f : Mathf.Clamp01(Vector2.Dot(point - a, ab) / ab.sqrMagnitude);
        return Vector2.Distance(point, a + ab * t);
    }
}
