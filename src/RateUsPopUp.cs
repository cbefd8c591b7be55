/*
 * Rate prompt. OnClickRateUs, while enabled, saves the rated flag and calls the SDK's rateUs.
 * OnClickWhy closes this popup and asks again in a confirm popup.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RateUsPopUp : BasePopUp
{
	public Image bg;
	public Image btnRateus;
	public Image btnNotNow;
	public Image btnClose;
	protected override void OnStart ()
	{
		base.OnStart ();
	}

	public void OnClickRateUs()
	{
		if (this.enabled) 
		{
			UnlockManager.instance.SaveRateused();
			PluginManager.Instance.internalSDk.rateUs();
		}

	}

	public override void Close ()
	{
		base.Close ();
	}
	public void OnClickWhy()
	{
		// Runs when this popup's close event fires, so the confirm opens after base.Close;
		// declining resets the level-complete count.
		this.onCloseEvent.AddListener (delegate() {
			ConfirmPopUpController confirm = BasePopUp.Show<ConfirmPopUpController>("ReteUsSecondPopUp");
			confirm.Show("Your suggestion and comments will be taken into consideration for our next app.", delegate(bool obj)
				{
					if(obj)
					{
						UnlockManager.instance.SaveRateused();
						PluginManager.Instance.internalSDk.rateUs();
					}
					else
					{
						UnlockManager.instance.ResetLvCompleteCount();
					}
				});

		});

		base.Close ();
	}
}
