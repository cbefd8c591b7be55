/*
 * Runs the in-game tool bars, hand hints and book button. Awake finds UI pieces by hierarchy path
 * and wires each icon button in the second-level groups to call the view controller by
 * SendMessage, using a method name built from the group's name. Start registers every BaseTool
 * under the first bar with the view controller, fills the book dictionaries and icon list, and
 * hooks hover and click events to method names built from tool order and tool name. ShowUI slides
 * the first bar and the top buttons in. ShowSecondBar and HideSecondBar swap the first bar and the
 * second bar while a block layer is shown. ClearSecondBarContent moves child 0 of m_SecondContent
 * out before a new group is parented in, so HideSecondBar can treat child 0 as the current group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class BaseGameUIController : MonoBehaviour {

	/// <summary>
	/// Found by path in Awake: the four buttons and two hand tips throw if their path is missing,
	/// while firstBar, secondBar and m_SecondContent just stay null.
	/// </summary>
	[HideInInspector]public RectTransform
	btnHome,
	btnStore,
	btnMoregame,
	btnToolBook,
	firstBar,
	secondBar,
	m_SecondContent,
	handTip,handClickTip;
	/// <summary>
	/// One shared selection particle, moved under whichever icon button was clicked last.
	/// </summary>
	SecondParticle ChooseParticle;
	/// <summary>
	/// Looping hand-hint sequence, killed before each restart and on hide.
	/// </summary>
	Sequence m_HandTipQue;

	[Header("【手动添加的需要解锁的Decoration】")]
	public List<Transform> OtherDecorations= new List<Transform>();

	[Header("【自动查找Bottom_Anchor/SecondIcons】")]
	public VerticalLayoutGroup[] SecondIcons;
	[Header("【自动查找Bottom_Anchor/BottomPlates】")]
	public BaseTool[] tools;
	[HideInInspector]
	public int platesCount;

	/// <summary>
	/// Filled in SetUpAllCollisionTriggerTools, keyed by each tool object that has
	/// UIToolCompleteCheck; book entries start false and use counts start at 0.
	/// </summary>
	public Dictionary<GameObject,bool> ToolBookDic = new Dictionary<GameObject,bool>();
	public Dictionary<GameObject,int> ToolUseCountDic = new Dictionary<GameObject,int>();
	[HideInInspector]
	public List<Sprite> BookIcons = new List<Sprite>();
	protected int _nowPlateIndex = -1;
	[HideInInspector]
	public bool couldShowBook = true;

	/// <summary>
	/// Anchored X where both bars rest when shown; hidden positions are -90 for the first bar and
	/// -120 for the second.
	/// </summary>
	float firstBarStayPosX = 90;

	protected virtual void Awake ()
	{
		btnHome = GameObject.Find ("HomeBtn").GetComponent<RectTransform> ();
		btnStore = GameObject.Find ("StoreBtn").GetComponent<RectTransform> ();
		btnMoregame = GameObject.Find ("MoreBtnInGame").GetComponent<RectTransform> ();
		btnToolBook = GameObject.Find ("BookBtn").GetComponent<RectTransform> ();

		handTip = transform.Find ("HandUITip").GetComponent<RectTransform> ();
		handClickTip = transform.Find ("HandClickTip").GetComponent<RectTransform> ();

		Transform fBar = transform.Find ("Left_Anchor/FirstBar");
		if (fBar) {
			firstBar = fBar.GetComponent<RectTransform> ();
		}

		Transform sBar = transform.Find ("Left_Anchor/SecondBar");
		if (sBar) {
			secondBar = sBar.GetComponent<RectTransform> ();
		}

		if (secondBar) {
			Transform sContent = secondBar.Find ("ScrollBar/Viewport/Content");
			if (sContent) {
				m_SecondContent = sContent.GetComponent<RectTransform> ();
			}
			// Only looked up when secondBar exists, yet every icon click handler uses it.
			ChooseParticle = secondBar.Find("1public").GetComponent<SecondParticle>();
		}

		Transform BottomSecondIcons = transform.Find ("Left_Anchor/SecondIcons");
		if (BottomSecondIcons != null) {
			SecondIcons = BottomSecondIcons.GetComponentsInChildren<VerticalLayoutGroup> ();
		}

		if (SecondIcons != null) {
			foreach (VerticalLayoutGroup g in SecondIcons) {
				// Every group starts hidden and is shown later by ShowSecondBar.
				g.gameObject.SetActive (false);

				foreach (Transform t in g.transform) {
					var btn = t.GetComponent<ToolIconButton> ();
					btn.onClickEvent.RemoveAllListeners ();
					btn.onClickEvent.AddListener (() => {
						// Drops the last 5 characters of the group name, so a group named
						// "ColorIcons" calls "OnChangeColor" with the clicked button; names
						// shorter than 5 characters throw.
						string methodName = "OnChange" + g.name.Substring (0, (g.name.Length - 5));
						GamePageManager.gamePageInstance.baseGameViewController.SendMessage (methodName, btn.gameObject);

						// SetParent keeps the world scale by default, which changes localScale
						// under a differently scaled parent, so the old local scale is saved and
						// put back.
						var particleScale= ChooseParticle.transform.localScale;
						ChooseParticle.gameObject.SetActive(true);
						ChooseParticle.transform.position = btn.transform.position;
						ChooseParticle.transform.SetParent(btn.transform);
						ChooseParticle.transform.localScale = particleScale;

						//知道框滑动结束后再播放粒子
						ChooseParticle.CouldPlay = true;
					});
					
					// Added after the selection listener, so it runs after it on each click.
					btn.onClickEvent.AddListener (() => {
						secondBar.GetComponent<SecondScrollView>().CloseBtnAnimation();
					});
				}


			}
		}
	}

	protected virtual void Start ()
	{
		//查找所有的tools;
		if (firstBar) {
			// Without a first bar, tools keeps whatever the inspector held.
			SetUpAllCollisionTriggerTools (firstBar);
		}
	}

	protected void SetUpAllCollisionTriggerTools (Transform p)
	{
		// Passing true includes inactive tools, so they are registered and get book entries too.
		tools = p.GetComponentsInChildren<BaseTool> (true);
		// Prefix for ids of video-locked tools, e.g. level 3 and tool "KnifeTool" give
		// "Level3_tool_KnifeTool".
		string iapLevelTempStr = "Level" + GamePageManager.gamePageInstance.currentLevelIndex + "_" + "tool" + "_";
		string clickFunction = string.Empty;
		int activeToolCount = 0;
		ToolBookDic.Clear ();
		BookIcons.Clear ();
		foreach (var tool in tools) {
			// Add throws if two tools share a name.
			GamePageManager.gamePageInstance.baseGameViewController.allToolsDic.Add (tool.name, tool);
			var cTool = tool.GetComponent<CollisionTriggerTool> ();
			// Counts active tools seen so far, including this one; an inactive tool reuses the
			// previous number, e.g. active, inactive, active gives 1, 1, 2.
			if (tool.gameObject.activeSelf) {
				activeToolCount++;
			}

			string clickMethodName = string.Empty;
			string content = string.Empty;
			var cToolComplete = tool.GetComponent<UIToolCompleteCheck> ();
			if (cToolComplete) {
				ToolBookDic.Add (cToolComplete.gameObject, false);
				ToolUseCountDic.Add (cToolComplete.gameObject, 0);
				if(cToolComplete.GetComponent<Image>()!=null)
				BookIcons.Add (cToolComplete.GetComponent<Image>().sprite);
				GamePageManager.gamePageInstance.baseGameViewController.checkTools.Add (cToolComplete);
				if (cToolComplete.clickTool) {
					// Drops the last 4 characters, e.g. "KnifeTool" as the second active tool
					// gives "OnTool2KnifeClick"; content becomes non-empty only here, which is
					// what the check below tests.
					clickMethodName = "OnTool" + activeToolCount.ToString () + tool.name.Substring (0, tool.name.Length - 4) + "Click";
					content = "public void " + clickMethodName + "(CollisionTriggerTool tool) {}\n";
				}
			}

			// Tools without CollisionTriggerTool get no hover or click wiring and no id.
			if (cTool == null)
				continue;

			// Hover handler name, e.g. "OnTool2KnifeHover"; the variables are declared inside the
			// loop, so each lambda keeps its own name.
			string methodName = "OnTool" + activeToolCount.ToString () + cTool.name.Substring (0, cTool.name.Length - 4) + "Hover";
			if (!string.IsNullOrEmpty (content))
				cToolComplete.OnClickToolClick.AddListener (() => {
					GamePageManager.gamePageInstance.baseGameViewController.SendMessage (clickMethodName, cTool);
				});
			cTool.onHoverCollisionsEvt.AddListener (() => {
				GamePageManager.gamePageInstance.baseGameViewController.SendMessage (methodName, cTool);
			});

			if (cTool.lockType == BaseTool.LockType.Video) {
				cTool.id = iapLevelTempStr + cTool.name;
			}

		}
	}

	public void UnlockToolsAndDecoras ()
	{
		// Unlocks every icon button, inactive ones included, in each group and in the extra
		// decorations.
		foreach (VerticalLayoutGroup g in SecondIcons) {
			UnlockToolIcons (g.GetComponent<RectTransform> ());
		}

		foreach (Transform d in OtherDecorations) {
			UnlockToolIcons (d);
		}
	}

	private void UnlockToolIcons (Transform icons)
	{
		// Null entries in OtherDecorations are skipped here.
		if (icons) {
			ToolIconButton[] btns = icons.GetComponentsInChildren<ToolIconButton> (true);
			foreach (var b in btns) {
				b.Unlock (false);
			}
		}
	}

	public void UnlockLevels ()
	{
		// Only tools of the Full_Level shop type are unlocked.
		foreach (BaseTool t in tools) {
			if (t.iapShopType == IapPopUp.IapShopType.Full_Level) {
				t.Unlock ();
			}
		}
	}

	#region Game Logic

	public void HideHandTip ()
	{
		// Kill(false) stops the loop where it is without jumping to its end state.
		m_HandTipQue.Kill (false);

		DOTween.Kill (handTip.gameObject, false);
		handTip.gameObject.SetActive (false);
	}   

	/// <summary>
	/// Waits delay seconds and then runs callBack, skipping a null one.
	/// </summary>
	IEnumerator DelayCallBack(float delay,System.Action callBack){
		yield return new WaitForSeconds(delay);
		if(callBack!=null){
			callBack ();
		}
	}
	/// <summary>
	/// Each loop fades in over 0.2s, moves over during seconds, fades out over 0.2s and then waits
	/// 0.2s, which is 1.1s at the default 0.5. The loop is endless and restarts from startPos until
	/// HideHandTip or another ShowHandTip.
	/// </summary>
	public void ShowHandTip (Vector3 startPos, Vector3 endPos,float during = 0.5f)
	{
		m_HandTipQue.Kill (false);
		DOTween.Kill (handTip.gameObject, false);
		handTip.gameObject.SetActive (true);
		handTip.GetComponentInChildren<Image> ().color = Color.white;
		handTip.position = startPos;
		handTip.transform.SetAsLastSibling ();
		m_HandTipQue = DOTween.Sequence ();
		m_HandTipQue.Append (handTip.GetComponentInChildren<Image> ().DOFade (1, 0.2f));
		m_HandTipQue.Append (handTip.DOMove (endPos, during).SetEase (Ease.OutSine));
		m_HandTipQue.Append (handTip.GetComponentInChildren<Image> ().DOFade (0, 0.2f));
		m_HandTipQue.AppendInterval (0.2f);
		m_HandTipQue.SetLoops (-1);

		m_HandTipQue.Play ();
	}

	public void HideHandClickTip ()
	{
		handClickTip.gameObject.SetActive (false);
	}

	public void ShowHandClickTip (Vector3 pos)
	{
		handClickTip.transform.SetAsLastSibling ();
		handClickTip.transform.position = pos;
		handClickTip.gameObject.SetActive (true);
	}

	/// <summary>
	/// Input stays blocked until the first bar has settled; the top buttons then drop to Y -60 0.1s
	/// apart, and the book button moves to X 290.
	/// </summary>
	public IEnumerator ShowUI (float delay = 0)
	{
		BlockLayer.Show ("BlockLayer2");
		yield return new WaitForSeconds (delay);

		// With no tools, the bar is skipped but the top buttons still animate.
		if (tools.Length > 0) {
			firstBar.gameObject.SetActive (true);
			// Children 1 to 9 are pushed 200 to the left and later slide back one at a time, 0.1s
			// apart; child 0 stays put.
			for (int i = 1; i < firstBar.childCount && i < 10; i++) {
				var child = firstBar.GetChild (i) as RectTransform;
				var pos = child.anchoredPosition;
				pos.x = pos.x - 200;
				child.anchoredPosition = pos;
			}
	
			yield return new WaitForSeconds (0.4f);

			if (firstBar.parent.gameObject.activeSelf) {
				AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1, 0);
				yield return firstBar.DOAnchorPosX (firstBarStayPosX, 0.4f).WaitForCompletion ();
				yield return new WaitForSeconds (0.05f);
			
				for (int i = 1; i < firstBar.childCount&&i<10; i++) {
					var child = firstBar.GetChild (i) as RectTransform;
					child.DOAnchorPosX (child.anchoredPosition.x + 200, 0.25f).SetEase (Ease.OutBack);
					AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1, 0);
					yield return new WaitForSeconds (0.1f);
				}
				yield return new WaitForSeconds (0.25f);
			}
		}

		BlockLayer.Remove ();
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1, 0);
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1, 0.2f);
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1, 0.4f);
		btnStore.DOAnchorPosY (-60, 0.2f).SetEase (Ease.OutBack);
		btnHome.DOAnchorPosY (-60, 0.2f).SetEase (Ease.OutBack).SetDelay (0.1f);
		btnMoregame.DOAnchorPosY (-60, 0.2f).SetEase (Ease.OutBack).SetDelay (0.2f);
		btnToolBook.DOAnchorPosX (290, 0.2f).SetEase (Ease.OutBack).SetDelay (0.3f);
	}

	/// <summary>
	/// DOKill first, so a running show tween can't move the bar back after it is hidden.
	/// </summary>
	public void HideFirstBar ()
	{
		firstBar.DOKill (false);
		AudioManager.Instance.PlaySoundEffect ("UI/tray_out", 1, 0);
		firstBar.DOAnchorPosX (-90, 0.4f).OnComplete (() => {
			firstBar.gameObject.SetActive (false);
		});
	}

	public void ShowFirstBar ()
	{
		firstBar.gameObject.SetActive (true);
		firstBar.DOKill (false);
		// The sound delay matches the 0.9s tween delay.
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1, 0.9f);
		firstBar.DOAnchorPosX (firstBarStayPosX, 0.4f).SetDelay (0.9f).OnComplete (() => {		
		
		});
	}
	
	public void ShowSecondBar (int index)
	{
		ShowSecondBar (SecondIcons [index].GetComponent<RectTransform> ());
	}

	/// <summary>
	/// Timeline: the first bar leaves between 0.4s and 0.8s, the second bar arrives between 1.0s
	/// and 1.4s and then input is freed, and the group scrolls into place between 1.4s and 2.15s.
	/// </summary>
	public void ShowSecondBar (RectTransform bar)
	{
		BlockLayer.Show ("BlockLayer2");
		ClearSecondBarContent ();
		firstBar.DOKill (false);
		AudioManager.Instance.PlaySoundEffect ("UI/tray_out", 1, 0.4f);


		firstBar.DOAnchorPosX (-90, 0.4f).SetDelay (0.4f).SetEase (Ease.InBack).OnComplete (() => {
			firstBar.gameObject.SetActive (false);
		});

		secondBar.gameObject.SetActive (true);
		bar.gameObject.SetActive (true);
		bar.SetParent (m_SecondContent);
		bar.transform.localScale = Vector3.one;
		// The group starts offset by half its own height and scrolls down to Y 0.
		bar.anchoredPosition = new Vector2 (0, bar.sizeDelta.y * 0.5f);
		// The content height matches the group so the scroll view spans all of it.
		m_SecondContent.sizeDelta = new Vector2 (m_SecondContent.sizeDelta.x, bar.sizeDelta.y);
		m_SecondContent.anchoredPosition = Vector2.zero;
	
		secondBar.DOKill (false);
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1, 1f);
		secondBar.DOAnchorPosX (firstBarStayPosX, 0.4f).SetDelay (1).OnComplete (() => {	
			BlockLayer.Remove ();
		});

		bar.DOKill (false);
		bar.DOAnchorPosY (0, 0.75f).SetDelay (1.4f).SetEase (Ease.InOutSine);

	}

	/// <summary>
	/// The second bar leaves between 0.4s and 0.8s and then its toggles are cleared; the first bar
	/// returns between 0.9s and 1.3s and then input is freed.
	/// </summary>
	public void HideSecondBar ()
	{
		//再轮播粒子之前先关闭播放
		ChooseParticle.CouldPlay = false;
		BlockLayer.Show ("BlockLayer2");

		secondBar.DOKill (false);
		AudioManager.Instance.PlaySoundEffect ("UI/tray_out", 1, 0.4f);
		secondBar.DOAnchorPosX (-120, 0.4f).SetDelay (0.4f).OnComplete (() => {
			foreach (Transform child in m_SecondContent.transform) {
				var toggleGroup = child.GetComponent<ToggleGroup> ();
				// A ToggleGroup keeps one toggle on unless switch-off is allowed, so it is allowed
				// only while every toggle is turned off.
				toggleGroup.allowSwitchOff = true;
				foreach (Transform c in child) {
					c.GetComponent<Toggle> ().isOn = false;
				}
				toggleGroup.allowSwitchOff = false;
			}
			secondBar.gameObject.SetActive (false);
			secondBar.Find ("CloseBtn").gameObject.SetActive (false);
		});

		firstBar.gameObject.SetActive (true);
		firstBar.DOKill (false);
		AudioManager.Instance.PlaySoundEffect ("UI/RopeSwing", 1, 0.9f);
		firstBar.DOAnchorPosX (firstBarStayPosX, 0.4f).SetDelay (0.9f).OnComplete (() => {
			BlockLayer.Remove ();
		});

		var currentBar = m_SecondContent.GetChild (0);
		// E.g. group "ColorIcons" gives "OnColorConfirmed". The message is sent right away, not
		// after the animation, and throws if the content is empty.
		string methodName = "On" + currentBar.name.Substring (0, currentBar.name.Length - 5) + "Confirmed";
	
		GamePageManager.gamePageInstance.baseGameViewController.SendMessage(methodName);
	}
	#endregion

	public void ShowBtnBook ()
	{
		btnToolBook.DOAnchorPosX (290, 0.3f).SetEase (Ease.OutBack);
	}

	public void HideBookBtn (System.Action callBack = null, float delay = 0)
	{
		// Slides off to X 600; the delay applies to the slide and the callback runs when it
		// finishes.
		btnToolBook.DOAnchorPosX (600, 0.3f).OnComplete (() => {
			if (callBack != null)
				callBack ();
		}).SetDelay (delay);
	}
	public void ShowBookPopup ()
	{
		if (BaseGameViewController.AllToolDone) {
			return;
		}
		if (!couldShowBook) {
			return;
		}

		// Nothing here sets it back to true, so later taps are ignored until other code does.
		couldShowBook = false;
		ShowSecondPopup<ToolBookController> ("ToolBookPopup", btnToolBook.transform);
		var seq = DOTween.Sequence ();
		// The punch scales to 0.86, then 1.14, then 1 over 0.125s, 0.125s and about 0.167s,
		// roughly 0.42s in all.
		seq.Append (btnToolBook.transform.DOScale (new Vector3 (0.86f, 0.86f, 1f), 0.125f));      
		seq.Append (btnToolBook.transform.DOScale (new Vector3 (1.14f, 1.14f, 1), 0.125f));    
		seq.Append (btnToolBook.transform.DOScale (new Vector3 (1, 1, 1), 0.66666666f / 4f));    
		seq.Play ();                      
	}

	/// <summary>
	/// Same as ShowBookPopup without the AllToolDone check, and with scale targets 100 times
	/// larger, e.g. 86, 114 and 100.
	/// </summary>
	public void ShowBookPopup2 ()
	{
		if (!couldShowBook) {
			return;
		}

		couldShowBook = false;
		ShowSecondPopup<ToolBookController> ("ToolBookPopup", btnToolBook.transform);
		var seq = DOTween.Sequence ();             
		seq.Append (btnToolBook.transform.DOScale (new Vector3 (0.86f, 0.86f, 1f) * 100, 0.125f));     
		seq.Append (btnToolBook.transform.DOScale (new Vector3 (1.14f, 1.14f, 1) * 100, 0.125f));     
		seq.Append (btnToolBook.transform.DOScale (new Vector3 (1, 1, 1) * 100, 0.66666666f / 4f));   
		seq.Play ();                           
	}

	void ClearSecondBarContent ()
	{
		// Only child 0 is moved back under this object, parked at (2000, 2000) and hidden.
		if (m_SecondContent.childCount > 0) {
			var oldBar = m_SecondContent.GetChild (0) as RectTransform;
			oldBar.SetParent (transform);
			oldBar.anchoredPosition = new Vector2 (2000, 2000);
			oldBar.gameObject.SetActive (false);
		}
	}

	public T ShowSecondPopup<T> (string prefabName,Transform startPos)
	{
		return BasePopUp.Show<T>(prefabName, startPos);
	}
}
