/*
 * Button handlers for shared UI: going home through Loading, going to the map after a yes in a
 * confirm dialog, and opening the store popup.
 */
using UnityEngine;

public class CommUIButtonController : MonoBehaviour
{
	private void Start ()
	{

	}

    public void OnClickHomeButton()
    {
        Loading.Create("HomePage", 1f);
    }

    public void OnClickMapButton()
    {
        ConfirmPopUpController confirm = ConfirmPopUpController.CreateAlert();
        // An empty message keeps the text already in the prefab.
        confirm.Show(string.Empty, delegate (bool flag)
        {
            if (flag)
                Loading.Create("MapPage", 0);
        });

    }

    public void OnClickStore()
    {
        BasePopUp.Show<IapPopUp>("IapPopUp");
    }

}
