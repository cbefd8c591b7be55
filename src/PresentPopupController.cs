using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Bone2D;

/// <summary>
/// Shows a box that opens to reveal one prize picked at random from the entries in datas that are
/// still locked. The pick is saved as unlocked in Awake, before the player taps anything.
/// </summary>
public class PresentPopupController : BasePopUp
{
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

	[HeaderAttribute("数据")]
	public TextAsset csv;

	public PresentPopupController.Data[] datas;

	public Action OnComplete;

	public static bool AllPresentGot = false;

	private int _rewardIndex;

	private List<PresentPopupController.Data> _datas = new List<PresentPopupController.Data>();

	private UITouchScale[] _touches;

	public bool autoMap = true;
	//--------------------------------------------------
	public override void StartPreLoad()
	{
		// Preloading only continues when at least one locked prize exists. With none, Awake has
		// already fired OnComplete and possibly started loading the map.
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
		this.StartBoxJumpAnimation();
	}

	private void Awake()
	{
		this.rewardDisplay.color = Color.clear;
		this.getTitle.localScale = Vector3.zero;
		this.SetupReward();
	}

	private void SetupReward()
	{
		this._touches = this.animArmature.GetComponentsInChildren<UITouchScale>();
		UITouchScale[] touches = this._touches;
		for (int i = 0; i < touches.Length; i++)
		{
			UITouchScale touch = touches[i];
			touch.onTouchClick.AddListener(delegate
			{
				this.OnClickBox(touch);
			});
			// Boxes stay untappable until the jump animation finishes and StartBoxJumpAnimation
			// re-enables them.
			touch.enabled = false;
		}
		PresentPopupController.Data[] array = this.datas;
		for (int j = 0; j < array.Length; j++)
		{
			PresentPopupController.Data d = array[j];
			bool idUnlockStatus = UnlockManager.instance.GetIDUnlockStatus(d.id);
			if (!idUnlockStatus)
			{
				this._datas.Add(d);
			}
		}
		// Every prize is already unlocked, so the popup hands off at once and skips the reveal
		// setup.
		if (this._datas.Count == 0)
		{
			if (this.OnComplete != null)
			{
				this.OnComplete();
			}
			if (this.autoMap)
			{
				Loading.Create("MapPage");
			}
			return;
		}
		List<int> list = new List<int>();
		for (int k = 0; k < this._datas.Count; k++)
		{
			list.Add(k);
		}
		List<int> list2 = new List<int>();
		// Shuffles the indices by repeatedly drawing and removing a random one. For example, 3
		// prizes may come out as [2,0,1].
		while (list.Count != 0)
		{
			int index = UnityEngine.Random.Range(0, list.Count);
			list2.Add(list[index]);
			list.RemoveAt(index);
		}
		// Only the first shuffled entry is used, so l is always 0 and the sprite goes to
		// rewardDisplay.
		for (int l = 0; l < 1; l++)
		{
			PresentPopupController.Data data = this._datas[list2[l]];
			string path = "Reward/" + data.img + ".png";
			string pattern = "\r";
			// Strips any carriage return so an img value ending in \r still forms a usable path.
			path = Regex.Replace(path, pattern, string.Empty);
			UnityEngine.Debug.Log("url:   " + path);
			Image img = (l != 0) ? this.rewardDirect : this.rewardDisplay;
			img.color = Color.clear;
			base.StartCoroutine(SpriteLoader.LoadTexture(SpriteLoader.ResourceType.StreamingAssets, path, delegate(Sprite spr)
			{
				img.sprite = spr;
			}));
		}
		this._rewardIndex = 0;
		// The prize counts as got here, so closing before opening the box still keeps it unlocked.
		UnlockManager.instance.SaveById(this._datas[list2[this._rewardIndex]].id);
	}

	private void StartBoxJumpAnimation()
	{
		this.animArmature.PlayAnimation("1jump", delegate
		{
			this.SetBoxTouchEnable(true);
		}, 0f);
	}

	public void OnClickBox(UITouchScale touch)
	{
		this.SetBoxTouchEnable(false);
		this.chooseTitle.localScale = Vector3.zero;
		// The revealed reward starts at the tapped box's position.
		this.rewardDisplay.transform.position = touch.transform.position;
		Armature componentInChildren = touch.GetComponentInChildren<Armature>();
		componentInChildren.PlayAnimation("1open", delegate
		{
			base.StartCoroutine(this.OnBoxAnimComplete());
		}, 0f);
	}

	private void SetBoxTouchEnable(bool enable)
	{
		UITouchScale[] touches = this._touches;
		for (int i = 0; i < touches.Length; i++)
		{
			UITouchScale t = touches[i];
			t.enabled = enable;
		}
	}

	private IEnumerator OnBoxAnimComplete()
	{
		AudioManager.Instance.PlaySoundEffect("UI/reward");
		this.getTitle.DOScale(Vector3.one, 0.7f).SetEase(Ease.OutBack);
		Transform child = this.rewardDisplay.transform;
		child.localScale = Vector3.zero;
		this.rewardDisplay.color = Color.white;
		// The reward rises 120 units over 1.5s, then bobs 20 units down and back forever.
		this.rewardDisplay.rectTransform.DOAnchorPosY(120f, 1.5f, false).SetRelative(true).OnComplete(delegate
		{
			this.rewardDisplay.rectTransform.DOAnchorPosY(-20f, 1f, false).SetRelative(true).SetLoops(-1, LoopType.Yoyo);
		});
		Vector3 baseScale = Vector3.one;
		float during = 1f;
		float changeScale = 0.2f;
		// The scale pops to 1 in 0.3s, grows to 1.2 over 0.5s, then returns to 1 over 0.5s, for
		// 1.3s in total.
		Sequence seq = DOTween.Sequence();
		seq.Append(child.DOScale(baseScale, 0.3f));
		seq.Append(child.DOScale(baseScale * (1f + changeScale), during / 2f));
		seq.Append(child.DOScale(new Vector3(baseScale.x, baseScale.y, 1f), during / 2f));
		seq.Play<Sequence>().OnComplete(new TweenCallback(this.ShowRewardAnimation));
		// The handoff happens 4 seconds after the box opens, whether or not the tweens have
		// finished.
		yield return new WaitForSeconds(4f);
		if (this.OnComplete != null)
		{
			this.OnComplete();
		}
		if (this.autoMap)
		{
			Loading.Create("MapPage");
		}
		yield break;
	}

	private void ShowRewardAnimation()
	{
	}

	private void PlayParticles(bool play)
	{
		if (play)
		{
			ParticleSystem[] array = this.particles;
			for (int i = 0; i < array.Length; i++)
			{
				ParticleSystem particle = array[i];
				particle.Play();
			}
		}
		else
		{
			ParticleSystem[] array2 = this.particles;
			for (int j = 0; j < array2.Length; j++)
			{
				ParticleSystem particle2 = array2[j];
				particle2.Stop();
			}
		}
	}

	public void OnClickClose()
	{
		// Stops the box's pending handoff, so it happens once.
		base.StopAllCoroutines();
		if (this.OnComplete != null)
		{
			this.OnComplete();
		}
		if (this.autoMap)
		{
			Loading.Create("MapPage",0);
		}
	}
}
