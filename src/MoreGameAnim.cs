/*
 * Plays a click sound and a quick grow-then-shrink pulse when a single-touch or left-mouse press
 * lands on this object's own 2D collider rather than on UI. Update polls the input each frame, and
 * IsInputHitMoregame decides the hit by raycasting at the pointer's world position.
 */
using UnityEngine;
using DG.Tweening;

public class MoreGameAnim : MonoBehaviour
{
    private float _baseScale;

    public float changeScale = 0.07f;

    public float during = 0.4f;

    private void Update()
    {
        if (Input.touchCount < 2 &&
            Input.GetMouseButtonDown(0) &&
            !InputUtil.CheckMouseOnUI() &&
            IsInputHitMoregame())
        {
            AudioManager.Instance.PlaySoundEffect(
                "UI/button_common",
                1f);

            // The resting scale is read once, on the first press, so later presses pulse from that
            // value even if a pulse is still running.
            if (_baseScale == 0)
            {
                _baseScale = transform.localScale.x;
            }
            transform.DOKill(false);
            Sequence seq = DOTween.Sequence();
            seq.Append(
                transform.DOScale(_baseScale * (1 + changeScale), during / 2));

            seq.Append(
                transform.DOScale(
                    new Vector3(_baseScale, _baseScale, 1f),
                    during / 2));

            seq.Play();
        }
    }

    bool IsInputHitMoregame()
    {
        var raycastHits = Physics2D.RaycastAll(
            Camera.main.ScreenToWorldPoint(Input.mousePosition),
            Vector2.zero,
            0f,
            LayerMask.NameToLayer("Everything"));

        foreach (var hitResult in raycastHits)
        {
            if (hitResult && hitResult.collider.gameObject == gameObject)
            {
                return true;
            }
        }
        return false;
    }
}
