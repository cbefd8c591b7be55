/*
 * Single chat bubble: finds its head icon and text in Awake, shrinks both to zero scale, then
 * grows them to full size over half a second in Start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class NewMessageBox : MonoBehaviour
{
    [HideInInspector]
    public Image headIcon;
	[HideInInspector]
    public Text messageText;

    void Awake()
    {
        headIcon = transform.Find("HeadIcon").GetComponent<Image>();
        messageText = transform.Find("TextBG").GetComponentInChildren<Text>();
        messageText.transform.parent.localScale = Vector3.zero;
        headIcon.transform.localScale = Vector3.zero;
    }

    // Use this for initialization
    void Start ()
    {
        messageText.transform.parent.DOScale(Vector3.one, 0.5f);
        headIcon.transform.DOScale(Vector3.one, 0.5f);
    }
}
