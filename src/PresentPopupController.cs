/*
 * Runs a pick-a-box reward popup. At Awake, SetupReward wires each box's UITouchScale to
 * OnClickBox and keeps only the configured entries whose id is still locked. It then picks one of
 * them at random, starts loading its image and saves its id as unlocked. OnShow plays the boxes'
 * jump animation and enables touches only when it ends. A click disables all boxes and plays that
 * box's open animation; OnBoxAnimComplete then reveals the reward, waits four seconds, calls
 * OnComplete and loads MapPage when autoMap is set. When nothing is left locked, SetupReward makes
 * that handoff at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Bone2D;

public class PresentPopupController : BasePopUp
{
	/// <summary>
	/// One reward entry; SetupReward checks id against UnlockManager's unlock status and builds the
	/// sprite path from img.
	/// </summary>
	[Serializable]
	public class Data
	{
		public string lv;
		public string id;
		public string img;
	}

	[Space]
	public Image bg;

	[Space]
	public Image btnSpin;

	[Space]
	public Image spinContent;

	public Transform content;

	public AnimationCurve spineCurveEase;

	public Armature animArmature;

	public Image rewardDisplay;

	public RectTransform chooseTitle,getTitle;

	[Space]
	public ParticleSystem[] particles;

	public Transform finishMask;

	public Transform lightImage;

	public Image rewardDirect;

	[Header("数据")]
	public TextAsset csv;

	public Data[] datas;

	public Action OnComplete;

	public static bool AllPresentGot = false;

	private int _rewardIndex;

	/// <summary>
	/// Entries from datas whose id was still locked when SetupReward ran; empty means every reward
	/// was already unlocked.
	/// </summary>
	private List<Data> _datas = new List<Data>();

	/// <summary>
	/// Touch handlers found under animArmature, one per box, switched on and off together by
	/// SetBoxTouchEnable.
	/// </summary>
	private UITouchScale[] _touches;

	public bool autoMap = true;
	//--------------------------------------------------
	public override void StartPreLoad()
	{
		// Skips the base preload while no locked rewards remain, the case in which SetupReward has
		// already handed off.
		if (_datas.Count != 0)
		{
			base.StartPreLoad();
		}
	}

	protected override void OnStart()
	{
		base.OnStart();
	}

	protected override void OnShow()
	{
		base.OnShow();
		StartBoxJumpAnimation();
	}

	private void Awake()
	{
		rewardDisplay.color = Color.clear;
		getTitle.localScale = Vector3.zero;
		SetupReward();
	}

	private void SetupReward()
	{
		_touches = animArmature.GetComponentsInChildren<UITouchScale>();
		// Boxes start untouchable; StartBoxJumpAnimation enables them when the jump ends, so
		// clicks cannot land mid-animation.
		foreach (UITouchScale touch in _touches)
		{
			// The foreach variable is captured fresh per iteration, so each listener passes its
			// own box.
			touch.onTouchClick.AddListener(delegate
			{
				OnClickBox(touch);
			});
			touch.enabled = false;
		}
		foreach (Data d in datas)
		{
			bool idUnlockStatus = UnlockManager.instance.GetIDUnlockStatus(d.id);
			if (!idUnlockStatus)
			{
				_datas.Add(d);
			}
		}
		if (_datas.Count == 0)
		{
			if (OnComplete != null)
			{
				OnComplete();
			}
			if (autoMap)
			{
				Loading.Create("MapPage");
			}
			return;
		}
		// Builds a random permutation by repeatedly removing a random remaining index; with three
		// entries, picks of 1, then 0, then 0 give the order 1, 0, 2.
		List<int> indices = new List<int>();
		for (int k = 0; k < _datas.Count; k++)
		{
			indices.Add(k);
		}
		List<int> shuffled = new List<int>();
		while (indices.Count != 0)
		{
			int index = UnityEngine.Random.Range(0, indices.Count);
			shuffled.Add(indices[index]);
			indices.RemoveAt(index);
		}
		// Runs once with l equal to 0, so the chosen sprite goes to rewardDisplay, which stays
		// clear until a box opens.
		for (int l = 0; l < 1; l++)
		{
			Data data = _datas[shuffled[l]];
			string path = "Reward/" + data.img + ".png";
			// Strips carriage return characters from the path, such as one carried in through img.
			path = Regex.Replace(path, "\r", string.Empty);
			Debug.Log("url:   " + path);
			Image img = (l != 0) ? rewardDirect : rewardDisplay;
			img.color = Color.clear;
			StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, path, delegate(Sprite spr)
			{
				img.sprite = spr;
			}));
		}
		// The reward is recorded as unlocked here, before the player opens any box, and it is the
		// first entry of the shuffled order.
		_rewardIndex = 0;
		UnlockManager.instance.SaveById(_datas[shuffled[_rewardIndex]].id);
	}

	private void StartBoxJumpAnimation()
	{
		animArmature.PlayAnimation("1jump", delegate
		{
			SetBoxTouchEnable(true);
		}, 0f);
	}

	public void OnClickBox(UITouchScale touch)
	{
		SetBoxTouchEnable(false);
		chooseTitle.localScale = Vector3.zero;
		// Places the reward image over the clicked box so it appears to rise out of it.
		rewardDisplay.transform.position = touch.transform.position;
		Armature boxArmature = touch.GetComponentInChildren<Armature>();
		boxArmature.PlayAnimation("1open", delegate
		{
			StartCoroutine(OnBoxAnimComplete());
		}, 0f);
	}

	private void SetBoxTouchEnable(bool enable)
	{
		foreach (UITouchScale t in _touches)
		{
			t.enabled = enable;
		}
	}

	private IEnumerator OnBoxAnimComplete()
	{
		AudioManager.Instance.PlaySoundEffect("UI/reward");
		// Timeline: the reward grows from 0 to full size in 0.3 s, to 1.2 times over 0.5 s and
		// back over 0.5 s, while it rises 120 units in 1.5 s and then bobs 20 units down and up
		// forever.
		getTitle.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack);
		Transform reward = rewardDisplay.transform;
		reward.localScale = Vector3.zero;
		rewardDisplay.color = Color.white;
		rewardDisplay.rectTransform.DOAnchorPosY(120f, 1.5f).SetRelative(true).OnComplete(delegate
		{
			rewardDisplay.rectTransform.DOAnchorPosY(-20f, 1f).SetRelative(true).SetLoops(-1, LoopType.Yoyo);
		});
		Vector3 baseScale = Vector3.one;
		float during = 1f;
		float changeScale = 0.2f;
		Sequence seq = DOTween.Sequence();
		seq.Append(reward.DOScale(baseScale, 0.3f));
		seq.Append(reward.DOScale(baseScale * (1f + changeScale), during / 2f));
		seq.Append(reward.DOScale(new Vector3(baseScale.x, baseScale.y, 1f), during / 2f));
		seq.Play().OnComplete(ShowRewardAnimation);
		// The handoff waits a fixed 4 s from the box opening, independent of the tweens;
		// OnClickClose can cut it short.
		yield return new WaitForSeconds(4f);
		if (OnComplete != null)
		{
			OnComplete();
		}
		if (autoMap)
		{
			Loading.Create("MapPage");
		}
	}

	private void ShowRewardAnimation()
	{
	}

	private void PlayParticles(bool play)
	{
		if (play)
		{
			foreach (ParticleSystem particle in particles)
			{
				particle.Play();
			}
		}
		else
		{
			foreach (ParticleSystem particle in particles)
			{
				particle.Stop();
			}
		}
	}

	public void OnClickClose()
	{
		// Stops the box's pending handoff, so it happens once.
		StopAllCoroutines();
		if (OnComplete != null)
		{
			OnComplete();
		}
		if (autoMap)
		{
			Loading.Create("MapPage",0);
		}
	}
}
