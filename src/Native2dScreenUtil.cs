/*
 * Turns fractions of the screen into world points through Camera.main at z 0, and takes the
 * visible width and height as the distances between opposite edge midpoints.
 */
using UnityEngine;

/// <summary>
/// The screen's edges, corners and size in world units, through the main camera.
/// </summary>
public static class Native2dScreenUtil
{
    static Vector3 ScreenPoint(float x, float y)
    {
        // The fractions scale the pixel size. For example, (0.5, 1) on a 1080×1920 screen is pixel
        // (540, 1920). The world z is then set to 0.
        Vector3 p = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * x, Screen.height * y, 0));
        p.z = 0;
        return p;
    }

    public static Vector3 GetScreenCenter() { return ScreenPoint(0.5f, 0.5f); }
    public static Vector3 GetScreenTopCenter() { return ScreenPoint(0.5f, 1f); }
    public static Vector3 GetScreenBottomCenter() { return ScreenPoint(0.5f, 0f); }
    public static Vector3 GetScreenMiddleLeft() { return ScreenPoint(0f, 0.5f); }
    public static Vector3 GetScreenMiddleRight() { return ScreenPoint(1f, 0.5f); }
    public static Vector3 GetScreenTopLeft() { return ScreenPoint(0f, 1f); }
    public static Vector3 GetScreenTopRight() { return ScreenPoint(1f, 1f); }
    public static Vector3 GetScreenBottomLeft() { return ScreenPoint(0f, 0f); }
    public static Vector3 GetScreenBottomRight() { return ScreenPoint(1f, 0f); }

    public static float GetScreenWidth()
    {
        // With an orthographic camera of size 5 at 1080×1920, this gives 5.625, and
        // GetScreenHeight gives 10.
        return GetScreenMiddleRight().x - GetScreenMiddleLeft().x;
    }

    public static float GetScreenHeight()
    {
        return GetScreenTopCenter().y - GetScreenBottomCenter().y;
    }
}
