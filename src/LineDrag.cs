/*
 * Drags an object along a single axis toward finishTransform and shifts the parent SpriteMask's
 * rectangle by the same amount. OnDown records the pointer, OnMove applies pointer motion only
 * when it brings the object closer, and OnUp stops tracking. OnFirstDrag fires on the first OnMove
 * while pressed, and OnFinished fires once the object comes within 0.3 units of the finish.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class LineDrag : MonoBehaviour
{
    public Transform finishTransform;
    SpriteMask maskDisplay;

    float _distance;
    bool _isDown;
    Vector3 _touchPrevPos;
    bool _isFinished = false;

    private bool _horizontalDrag = true;
    private bool _isFirstDrag = true;
    public event Action OnFirstDrag;
    public event Action OnFinished;

    void Start()
    {
        maskDisplay = GetComponentInParent<SpriteMask>();
        _distance = Vector2.Distance(transform.localPosition, finishTransform.localPosition);
        // The axis is fixed once: if start and finish x differ by less than 0.1, as with (0,0) to
        // (0,3), the drag is vertical, otherwise horizontal.
        if (Math.Abs(transform.localPosition.x - finishTransform.localPosition.x) < 0.1f)
        {
            _horizontalDrag = false;
        }
    }

    public void OnDown()
    {
        _isDown = true;
        _touchPrevPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    public void OnUp()
    {
        _isDown = false;
    }

    public void OnMove()
    {
        if (!_isDown)
            return;

        if (_isFinished)
            return;

        if (_isFirstDrag && OnFirstDrag != null)
        {
            OnFirstDrag();
        }
        _isFirstDrag = false;

        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        Vector3 deltaV = worldPosition - _touchPrevPos;
        Vector3 curPos = transform.localPosition + deltaV;
        curPos.z = transform.localPosition.z;
        _touchPrevPos = worldPosition;

        // The check uses the full pointer delta before the off-axis part is dropped. Moves that do
        // not shrink the distance are discarded with _touchPrevPos already advanced, so backward
        // motion does not build up.
        float curDistance = Vector2.Distance(curPos, finishTransform.localPosition);

        if (curDistance < _distance)
        {
            if (_horizontalDrag)
            {
                curPos.y = transform.localPosition.y;
                transform.localPosition = curPos;
            }
            else
            {
                curPos.x = transform.localPosition.x;
                transform.localPosition = curPos;
            }
            _distance = Vector2.Distance(curPos, finishTransform.localPosition);
        }
        else
        {
            return;
        }

        if (_horizontalDrag)
        {
            deltaV.y = 0;
        }
        else
        {
            deltaV.x = 0;
        }

        var size = maskDisplay.maskSize;
        size.position += (Vector2)deltaV;
        // Tweens the mask rectangle over one frame's duration toward the shifted rectangle.
        DOTween.To(() => { return maskDisplay.maskSize; }, sz => maskDisplay.maskSize = sz, size, Time.deltaTime);

        if (_distance < 0.3f)
        {
            if (OnFinished != null)
            {
                OnFinished();
            }
            _isFinished = true;
        }
    }
}
