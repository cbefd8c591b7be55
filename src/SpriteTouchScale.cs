/*
 * Grows the sprite while it is pressed and returns it on release, using Unity's mouse callbacks on
 * its collider.
 */
using UnityEngine;
using DG.Tweening;

public class SpriteTouchScale : MonoBehaviour
{

    public float scale = 0.1f;

    public float during = 0.15f;

    public Vector3 baseScale = Vector3.one;

    // Use this for initialization
    void Start()
    {
    }

    public void OnMouseDown()
    {
        if (!enabled)
            return;

        // With the defaults, the sprite scales to 1 × 1.1 over 0.15 s.
        transform.DOScale(baseScale * (1 + scale), during);
    }

    public void OnMouseUp()
    {
        if (!enabled)
            return;

        transform.DOScale(baseScale, during);
    }

}
