using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MoreGameButton : MonoBehaviour
{
    public string iosUrl = "http://www.welnovo.net/SecretsiOS.html";
    public string androidUrl = "http://www.welnovo.net/SecretsGoogle.html";

    public bool autoShow;
    public float showDelay;

    Button _button;
    void Start ()
    {
        _button = GetComponent<Button> ();
        _button.onClick.AddListener (OnClick);

        if (autoShow)
        {
            StartCoroutine (DelayCallFunc (showDelay, () =>
            {
                GetComponent<UIEffect> ().show ();
            }));
        }
    }

	IEnumerator DelayCallFunc(float delay, System.Action callback)
	{
		yield return new WaitForSeconds(delay);
		callback();
	}

    public void OnClick ()
    {
        string url = string.Empty;
#if UNITY_IOS
        url = iosUrl;
#elif UNITY_ANDROID
        url = androidUrl;
#endif

        if (url != string.Empty)
            Application.OpenURL (url);
    }
}
