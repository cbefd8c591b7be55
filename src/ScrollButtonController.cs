using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
#pragma warning disable 0618

/// <summary>
/// Each click moves the ScrollRect by 0.1 of its normalized range over 0.4s, for example from 0.5
/// to 0.4.
/// </summary>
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

	public ScrollButtonController.Direction direction;

	private void Start()
	{
		base.GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.OnClickBtn));
	}

	private void OnClickBtn()
	{
		AudioManager.Instance.PlaySoundEffect("UI/button_common");
		// Clicks do nothing without an enabled ScrollRect, though the click sound still plays.
		if (this.scrollRect && this.scrollRect.enabled)
		{
			if (this.direction.Equals(ScrollButtonController.Direction.LeftBtn))
			{
				if (this.scrollRect.horizontalNormalizedPosition > 0f)
				{
					this.scrollRect.DOHorizontalNormalizedPos(this.scrollRect.horizontalNormalizedPosition - 0.1f,0.4f);
				}
			}
			else if (this.direction.Equals(ScrollButtonController.Direction.RightBtn))
			{
				if (this.scrollRect.horizontalNormalizedPosition < 1f)
				{
					this.scrollRect.DOHorizontalNormalizedPos(this.scrollRect.horizontalNormalizedPosition + 0.1f,0.4f);
				}
			}
			else if (this.direction.Equals(ScrollButtonController.Direction.TopBtn))
			{
				// TopBtn lowers verticalNormalizedPosition and DownBtn raises it.
				if (this.scrollRect.verticalNormalizedPosition > 0f)
				{
					this.scrollRect.DOVerticalNormalizedPos(this.scrollRect.verticalNormalizedPosition - 0.1f,0.4f);
				}
			}
			else if (this.direction.Equals(ScrollButtonController.Direction.DownBtn))
			{
				if (this.scrollRect.verticalNormalizedPosition < 1f)
				{
					this.scrollRect.DOVerticalNormalizedPos(this.scrollRect.verticalNormalizedPosition + 0.1f,0.4f);
				}
			}
		}
	}
}
