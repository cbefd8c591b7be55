/*
 * Animates a two-part tool whose left and right halves rotate when picked up or put down and slide
 * apart when moved to a target and used. OnReset slides them back by the combined distance, 38 +
 * 80 = 118, and restores the put-down angles.
 */
using UnityEngine;
using DG.Tweening;

public class SperateTool : MonoBehaviour
{
    public RectTransform left;
    public RectTransform right;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// 捡起工具
    /// </summary>
    public void OnPick()
    {
        // Absolute local angles, not relative, so repeated calls always end at 0 and 180 degrees.
        left.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.5f);
        right.DOLocalRotate(new Vector3(0f, 0f, 180f), 0.5f);
    }

    /// <summary>
    /// 工具放下
    /// </summary>
    public void OnPut()
    {
        left.DOLocalRotate(new Vector3(0f, 0f, 123.5f), 0.5f);
        right.DOLocalRotate(new Vector3(0f, 0f, 55.7f), 0.5f);
    }

    /// <summary>
    /// 工具移动到容器
    /// </summary>
    /// <param name="callBack"></param>
    public void OnMoveToTarget(System.Action callBack)
    {
        left.DOAnchorPosX(-38f, 0.5f).SetRelative();
        // Both halves move for the same 0.5 s, so the callback on the right half fires when both
        // are done; a null callback throws when invoked.
        right.DOAnchorPosX(38f, 0.5f).SetRelative().OnComplete(() =>
        {
            callBack.Invoke();
        });
    }

    /// <summary>
    /// 工具使用
    /// </summary>
    /// <param name="callBack"></param>
    public void OnUse(System.Action callBack)
    {
        // Moves each half 80 further out, on top of the 38 from OnMoveToTarget.
        left.DOAnchorPosX(-80f, 2.5f).SetRelative();
        right.DOAnchorPosX(80f, 2.5f).SetRelative().OnComplete(() =>
        {
            callBack.Invoke();
        });
    }

    /// <summary>
    /// 工具开合复位
    /// </summary>
    public void OnReset()
    {
        left.DOAnchorPosX(118f, 0.5f).SetRelative();
        right.DOAnchorPosX(-118f, 0.5f).SetRelative();

        left.DOLocalRotate(new Vector3(0f, 0f, 123.5f), 0.5f);
        right.DOLocalRotate(new Vector3(0f, 0f, 55.7f), 0.5f);
    }
}
