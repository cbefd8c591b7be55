using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The caption bar at the bottom of the screen: it shows a line of text for some seconds, from the
/// right or the left side, as AudioHelper asks directly or through "EVENT_SHOW_TIMELINE_TEXT".
/// </summary>
public class BottomText : MonoBehaviour
{
    public Text text;

    void Awake()
    {
        Messenger.AddListener<string, float>("EVENT_SHOW_TIMELINE_TEXT", ShowTimeLineText);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener<string, float>("EVENT_SHOW_TIMELINE_TEXT", ShowTimeLineText);
    }

    void ShowTimeLineText(string content, float seconds)
    {
        ShowText(content, seconds, true);
    }

    public void ShowText(string content, float seconds, bool dirRight)
    {
        StopAllCoroutines();
        gameObject.SetActive(true);
        text.text = content;
        text.alignment = dirRight ? TextAnchor.MiddleRight : TextAnchor.MiddleLeft;
        StartCoroutine(Hide(seconds));
    }

    IEnumerator Hide(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        text.text = string.Empty;
        gameObject.SetActive(false);
    }
}
