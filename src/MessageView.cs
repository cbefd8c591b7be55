/*
 * Plays a chat-style dialogue loaded from a CSV asset, revealing one message per tap as a bubble
 * whose text types out while its voice clip plays. Awake finds the content and tap area and parses
 * the rows. StartMessage enables tapping one frame later. Each tap blocks input, adds the next
 * bubble and scrolls the content when the bubbles overflow the view. When the voice clip ends,
 * tapping is re-enabled, or OnMessageFinished fires after the last message.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;

public class MessageView : MonoBehaviour
{
	[System.Serializable]
	public class MessageData
	{
		public int roleIndex;
		public string voFileName;
		public string voText;
	}

	public RectTransform handClickTip;

	public TextAsset messageCsv;
	public Sprite[] headIconSprites;

	MessageData[] messageDatas;

	private RectTransform _messageContent;
	private Image _messageClickView;
	private float messageContentStartYPos;
	private int _currentMessageIndex;
	public UnityEvent OnMessageFinished = new UnityEvent();

	private void Start ()
	{
		if (_messageContent)
		{
			// Start runs after Awake, so _messageContent is already found. Its starting y is kept
			// as the scroll baseline.
			messageContentStartYPos = _messageContent.anchoredPosition.y;
		}
		
		if (_messageClickView)
		{
			_messageClickView.raycastTarget = false;
			_messageClickView.GetComponent<UITouchScale>().onTouchClick.AddListener(OnMessageViewClick);
		}
		handClickTip.anchoredPosition = new Vector2(24, 120);
	}

	private void Awake ()
	{
		_messageContent = transform.Find("Mask/Content").GetComponent<RectTransform>();
		_messageClickView = transform.Find("Mask").GetComponent<Image>();
		ReadData();
	}

	void ReadData()
	{
		if (messageCsv == null)
		{
			return;
		}
		
		// The first row is a header and is skipped; the columns are role, voice file and text. A
		// CSV of 4 rows gives 3 messages.
		var datas = CSV.Decode(messageCsv.ToString());
		messageDatas = new MessageData[datas.Count - 1];
		for (var i = 1; i < datas.Count; i++)
		{
			var row = datas[i];

			var messageData = new MessageData();
			messageData.roleIndex = int.Parse(row[0]);
			messageData.voFileName = row[1];
			messageData.voText = row[2];

			messageDatas[i - 1] = messageData;
		}
	}
	
	public void StartMessage()
	{
		StartCoroutine(_StartMessage());
	}

	IEnumerator _StartMessage ()
	{
		yield return new WaitForEndOfFrame();
		_messageClickView.raycastTarget = true;
		handClickTip.gameObject.SetActive(true);
	}

	public void OnMessageViewClick ()
	{
		_messageClickView.raycastTarget = false;
		handClickTip.gameObject.SetActive(false);
		AudioManager.Instance.PlaySoundEffect("Sounds/LV4/message", 1);
		ShowNextMessage();
	}

	public void ShowNextMessage ()
	{
		if (messageDatas == null)
		{
			return;
		}
		if (_currentMessageIndex < (messageDatas.Length))
		{
			var messageData = messageDatas[_currentMessageIndex];
			AddNewMessage(messageData.roleIndex, messageData.voText, messageData.voFileName);
			_currentMessageIndex++;
		}
	}

	void AddNewMessage (int roleIndex, string text, string voFileName)
	{
		var length = text.Length;
		// Integer division: 50 characters gives 50/22 = 2, so count is 3 and height is 82 + 30 =
		// 112.
		float count = (length / 22) + 1;
			
		var height = 82f + count * 10f;

		// Role 1 uses the send bubble; every other role uses the receive bubble.
		var prefabName = roleIndex == 1 ? "MessageSend" : "MessageRecieve";

		var template = Resources.Load<Transform>(prefabName);
		
		var message = Instantiate(template);

		message.parent = _messageContent;
		message.localScale = Vector3.one;

		var messageRT = message.GetComponent<RectTransform>();
		var size = messageRT.sizeDelta;
		size.y = height;
		messageRT.sizeDelta = size;

		var messageBox = message.GetComponent<NewMessageBox>();

		messageBox.messageText.text = string.Empty;

		var voiceLength = AudioManager.Instance.PlaySoundEffectWithCallBack(voFileName, 1, 0, CheckMessageFinished);

		// The text finishes typing at 80% of the clip length returned by the audio call.
		messageBox.messageText.DOText(text, voiceLength * 0.8f);

		CheckMessageViewDisplay();
	}

	void CheckMessageViewDisplay ()
	{
		var viewSize = _messageContent.sizeDelta;

		var messagesHeight = 0f;
		// Sums the heights of active bubbles. With 500 of content in a 400 view and a start y of
		// 0, it scrolls to 100.
		foreach (RectTransform child in _messageContent)
		{
			if (child.gameObject.activeSelf)
			{
				messagesHeight += child.sizeDelta.y;
			}
		}

		if (messagesHeight > viewSize.y)
		{
			_messageContent.DOAnchorPosY(messagesHeight - viewSize.y + messageContentStartYPos, 0.5f);
		}
	}

	void CheckMessageFinished()
	{
		// The index was already advanced in ShowNextMessage, so equality means the last message
		// has just finished playing.
		if (_currentMessageIndex == messageDatas.Length)
		{
			OnMessageFinished.Invoke();
		}
		else
		{
			_messageClickView.raycastTarget = true;
			handClickTip.gameObject.SetActive(true);
		}
	}
}
