/*
 * Shows a keyed progress popup driven by Messenger events, subscribed in OnEnable and dropped in
 * OnDisable. progressDic holds each active key's percent, and completedProgressDic marks finished
 * keys so showProgress ignores them. Only the key in m_currentProgressKey is displayed.
 * setProgress queues an increase in m_tempAddPercent, and Update spends it 0.015 of fill at a
 * time, moving the mark along. When fill gets within 0.02 of full, the key is marked complete, the
 * popup shrinks away and the display resets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using UnityEngine.UI;
using DG.Tweening;

public class ProgressIndicator : MonoBehaviour 
{
	public const string EVENT_SHOW_PROGRESS 		= "event_show_progress_indicator";
	public const string EVENT_HIDE_PROGRESS 		= "event_hide_progress_indicator";
	public const string EVENT_SET_PROGRESS 			= "event_set_progress_indicator_progress";
	public const string EVENT_RESET_PROGRESS 		= "event_reset_progress_indicator_progress";
	public const string EVENT_CLEAR_PROGRESS 		= "event_clear_progress_indicator_progress";
	public const string EVENT_ANIMATION_PROGRESS 	= "event_animation_progress";

	public Image background;
	public Image progress;
	public GameObject mark;
	public Text text;

	/// <summary>
	/// Fill added in each Update while catching up; a pending 0.3 takes 20 frames.
	/// </summary>
	private float m_speed 		= 0.015f;
	/// <summary>
	/// Fill still owed to the current key, measured from what is displayed.
	/// </summary>
	private float m_tempAddPercent;
	/// <summary>
	/// Empty means no key is displayed, which also keeps Update from advancing.
	/// </summary>
	private string m_currentProgressKey = string.Empty;

	private Dictionary<string,float> progressDic = new Dictionary<string, float>();
	/// <summary>
	/// Used as a set; every stored value is 0.
	/// </summary>
	private Dictionary<string,float> completedProgressDic = new Dictionary<string, float>(); 

	private Vector2 markStartPos ;
	/// <summary>
	/// Width of the fill image, read once in Start; the mark travels barWidth times the fill so it
	/// follows the bar's edge.
	/// </summary>
	private float barWidth;
	private RectTransform markRectTransform;

	private void Start()
	{
		if(mark != null)
		{
			mark.gameObject.SetActive(false);
			markRectTransform = mark.GetComponent<RectTransform>();
			markStartPos = mark.GetComponent<RectTransform>().anchoredPosition;
		}

		barWidth = progress.preferredWidth;
	}

	public void clearProgressData(string key)
	{
		// Removing the key from both dictionaries lets a finished key be shown and filled again
		// from 0.
		m_tempAddPercent = 0.0f;
		m_currentProgressKey = string.Empty;

		if(progressDic.ContainsKey(key))
		{
			progressDic.Remove(key);
		}

		if(completedProgressDic.ContainsKey(key))
		{
			completedProgressDic.Remove(key);
		}
	}

	private void resetProgress()
	{
		progress.fillAmount = 0.0f;
		text.text = (int)(progress.fillAmount * 100.0f) + "%"; // 显示测试。
		m_tempAddPercent = 0.0f;
		m_currentProgressKey = string.Empty;
		if(markRectTransform !=null)
		{
			markRectTransform.anchoredPosition = markStartPos;
		}
	}

	/// <summary>
	/// Moves key into the completed set, so later showProgress calls for it do nothing, then blanks
	/// the display.
	/// </summary>
	public void resetProgress(string key)
	{
		removeProgressKey(key);
		resetProgress();
	}

	public void showProgress(string key)
	{
		//已经完成过滤掉。
		if(completedProgressDic.ContainsKey(key))
		{
			return;
		}

		//没有这个key就生成一个
		if(!progressDic.ContainsKey(key))
		{
			addProgressKey(key);
		}
		float percent = progressDic[key];

		// A repeat call for the key already on screen returns before the pop-in, so the pop-in
		// does not replay.
		if(m_currentProgressKey !=key)
		{
			swithProgress(key,percent);
		}
		else
		{
			return;
		}
		background.gameObject.SetActive(true);
		background.transform.DOKill();
		background.transform.localScale = Vector3.zero;
		// The mark appears only after the background finishes scaling in.
		background.transform.DOScale(Vector3.one,0.2f).SetEase(Ease.OutBack).OnComplete(() => 
		{
			if(mark != null)
			{
				mark.gameObject.SetActive(true);
			}

		});
	}

	private void swithProgress(string key,float percent)
	{
		m_currentProgressKey = key;
		//显示
		progress.fillAmount = percent;
		text.text = (int)(progress.fillAmount * 100.0f) + "%"; // 显示测试。
		m_tempAddPercent = 0.0f;
		if(mark != null)
		{
			markRectTransform.anchoredPosition = markStartPos;
			// A zero-duration relative move places the mark at start plus percent × barWidth; 0.5
			// of a 200-wide bar puts it 100 to the right.
			markRectTransform.DOAnchorPosX(percent * barWidth,0.0f).SetRelative();
		}
	}

	private void addProgressKey(string key)
	{
		if(key == string.Empty)
		{
			return;
		}

		// Dictionary.Add throws on a duplicate key, so the public callers check ContainsKey first;
		// an empty key is never stored.
		progressDic.Add(key,0.0f);
	}

	private void removeProgressKey(string key)
	{
		if(key == string.Empty)
		{
			Debug.Log("this was something wrong with the key: "+key);
			return;
		}
		// Clears the displayed key even when key was already complete, which idles Update.
		m_currentProgressKey = string.Empty;
		if(!completedProgressDic.ContainsKey(key))
		{
			completedProgressDic.Add(key,0.0f);
			progressDic.Remove(key);
		}
	}

	public void hideProgress()
	{
		// A parameterless overload, so it can be registered as Messenger's no-argument listener.
		hideProgress(null);
	}

	public void hideProgress(Action callback)
	{
		m_currentProgressKey = string.Empty;
		background.transform.DOKill();
		background.transform.localScale = Vector3.one;
		background.transform.DOScale(Vector3.zero,0.3f).SetEase(Ease.InBack).OnComplete(() =>
		{
			if(mark != null)
			{
				mark.gameObject.SetActive(false);
			}
			background.gameObject.SetActive(false);
			if(callback != null)
			{
				callback();
			}
		});
	}

	public void setProgress(string key, float percent)
	{
		float current  = 0.0f;
		//不存在先生成progress;
		if(!progressDic.ContainsKey(key))
		{
			// The first setProgress for an unknown key only creates it at 0 and drops percent; a
			// second call is needed to apply it.
			addProgressKey(key);
			return;
		}
		else
		{
			current = progressDic[key];
		}
		// For a key not on screen, the value is stored and applied at once, with no animation.
		if(m_currentProgressKey !=key)
		{
			progressDic[key] = percent;
			swithProgress(key,percent);
			return;
		}
		// Only increases animate, and the owed amount is measured from the displayed fill: fill
		// 0.4 and percent 0.7 queue 0.3. Lower values are neither shown nor stored.
		if(percent > progress.fillAmount)
		{
			m_tempAddPercent = percent -progress.fillAmount;
			progressDic[key] = percent;
		}
	}

	public void progressFromTo(float f_from, float f_to, float dt)
	{
		// Clearing the current key keeps Update from adding fill while this tween drives it; the
		// mark is not moved here.
		m_currentProgressKey = string.Empty;
		progress.fillAmount = f_from;
		DOTween.To(() => progress.fillAmount, fill => progress.fillAmount = fill, f_to, dt).OnUpdate(()=>
		{
			text.text = (int)(progress.fillAmount * 100.0f) + "%"; // 显示测试。
		}).OnComplete(() =>
		{
			hideProgress(() => {
				resetProgress();
			});
		});
	}

	private void OnEnable()
	{
		Messenger.AddListener<string>(EVENT_SHOW_PROGRESS,showProgress);
		Messenger.AddListener(EVENT_HIDE_PROGRESS,hideProgress);
		Messenger.AddListener<string,float>(EVENT_SET_PROGRESS,setProgress);
		Messenger.AddListener<string>(EVENT_RESET_PROGRESS,resetProgress);
		Messenger.AddListener<string>(EVENT_CLEAR_PROGRESS,clearProgressData);
		Messenger.AddListener<float,float,float>(EVENT_ANIMATION_PROGRESS, progressFromTo);
	}


	private void OnDisable()
	{
		Messenger.RemoveListener<string>(EVENT_SHOW_PROGRESS,showProgress);
		Messenger.RemoveListener(EVENT_HIDE_PROGRESS,hideProgress);
		Messenger.RemoveListener<string,float>(EVENT_SET_PROGRESS,setProgress);
		Messenger.RemoveListener<string>(EVENT_RESET_PROGRESS,resetProgress);
		Messenger.RemoveListener<string>(EVENT_CLEAR_PROGRESS,clearProgressData);
		Messenger.RemoveListener<float,float,float>(EVENT_ANIMATION_PROGRESS, progressFromTo);
	}

	private void Update()
	{
		if(m_currentProgressKey == string.Empty)
		{
			return;
		}
		// Steps only while a full 0.015 is still owed, so a leftover smaller than one step is
		// never shown.
		float remaining = m_tempAddPercent - m_speed;
		if(remaining >=0.0f)
		{
			m_tempAddPercent = remaining;
			progress.fillAmount +=m_speed;
			text.text = (int)(progress.fillAmount * 100.0f) + "%"; // 显示测试。
			if(markRectTransform != null)
			{
				Vector2 markPos = markRectTransform.anchoredPosition;
				markPos.x += barWidth * m_speed;
				markRectTransform.anchoredPosition = markPos;

			}
			// The 0.02 tolerance absorbs float drift from repeated 0.015 additions.
			if(Math.Abs(progress.fillAmount - 1.0f) < 0.02f)
			{
				removeProgressKey(m_currentProgressKey);
				hideProgress(() => {
					resetProgress();
				});
			}
		}
	}

	public float GetProgress(string key)
	{
		// Completed and cleared keys are gone from progressDic, so they also return 0.
		if(!progressDic.ContainsKey(key))
		{
			return 0f;
		}
		return progressDic[key];
	}

}
