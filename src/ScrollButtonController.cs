/*
 * Turns a button into a scroll step: each click plays a sound and tweens scrollRect's normalized
 * position by 0.1 in its direction over 0.4 s.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
#pragma warning disable 0618

public class ScrollButtonController : MonoBehaviour
{
	public enum Direction
	{
		//左按钮
		LeftBtn = 0,
		//右按钮
		RightBtn = 1,
		//上按钮
		TopBtn = 2,
		//下按钮
		DownBtn = 3
	}
	public ScrollRect scrollRect;

	public Direction direction;

	private void Start()
	{
		GetComponent<Button>().onClick.AddListener(OnClickBtn);
	}

	private void OnClickBtn()
	{
		AudioManager.Instance.PlaySoundEffect("UI/button_common");
		// Clicks do nothing without an enabled scrollRect. A step starts only while the position
		// is short of the limit it moves toward: 0 for Left and Top, 1 for Right and Down.
		if (scrollRect && scrollRect.enabled)
		{
			if (direction == Direction.LeftBtn)
			{
				if (scrollRect.horizontalNormalizedPosition > 0f)
				{
					scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition - 0.1f,0.4f);
				}
			}
			else if (direction == Direction.RightBtn)
			{
				if (scrollRect.horizontalNormalizedPosition < 1f)
				{
					scrollRect.DOHorizontalNormalizedPos(scrollRect.horizontalNormalizedPosition + 0.1f,0.4f);
				}
			}
			else if (direction == Direction.TopBtn)
			{
				if (scrollRect.verticalNormalizedPosition > 0f)
				{
					scrollRect.DOVerticalNormalizedPos(scrollRect.verticalNormalizedPosition - 0.1f,0.4f);
				}
			}
			else if (direction == Direction.DownBtn)
			{
				if (scrollRect.verticalNormalizedPosition < 1f)
				{
					scrollRect.DOVerticalNormalizedPos(scrollRect.verticalNormalizedPosition + 0.1f,0.4f);
				}
			}
		}
	}
}
