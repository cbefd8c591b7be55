/*
 * Forwards 2D trigger events to UnityEvents, but only for colliders on listened GameObjects, which
 * are the inspector colliders plus any added through addCollider. Each match invokes a
 * parameterless event and an event given the entering GameObject and this one. With triggerOnce,
 * enter events fire only on a collider's first entry, tracked in triggerStatus, while stay and
 * exit fire every time.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UnityEventExt1 : UnityEvent<GameObject> { }

[System.Serializable]
public class UnityEventExt2 : UnityEvent<GameObject,GameObject> { }

public class TriggerListener : MonoBehaviour
{
	public bool triggerOnce;
	[SerializeField]
	public Collider2D[] targetListenColliders = new Collider2D[0];
	private List<Collider2D> m_targetListenColliders;
	[System.Serializable]
	public class TriggerListenerCallBackO2
	{
		public UnityEventExt2 onTriggerEnter2D = new UnityEventExt2();
		public UnityEventExt2 onTriggerStay2D = new UnityEventExt2();
		public UnityEventExt2 onTriggerExit2D = new UnityEventExt2();
	}
	public TriggerListenerCallBackO2 callBack2O = new TriggerListenerCallBackO2();

	[System.Serializable]
	public class TriggerListenerCallBack
	{
		public UnityEvent onTriggerEnter2D = new UnityEvent();
		public UnityEvent onTriggerStay2D = new UnityEvent();
		public UnityEvent onTriggerExit2D = new UnityEvent();
	}
	public TriggerListenerCallBack callBack = new TriggerListenerCallBack();

	/// <summary>
	/// Filled only when triggerOnce is set; a collider's value turns true on its first enter
	/// callback and is never reset.
	/// </summary>
	private Dictionary<Collider2D, bool> triggerStatus = new Dictionary<Collider2D, bool>();

	void Start()
	{
		// The list is copied once here, so later edits to the inspector array are ignored; colliders
		// added through addCollider before Start are kept. A collider that appears twice in the
		// array makes the Add below throw.
		m_targetListenColliders = targetListenColliders.Concat(m_targetListenColliders ?? new List<Collider2D>()).ToList();

		// Colliders from addCollider already got their entries there, so only the inspector array
		// is added here.
		if (triggerOnce)
		{
			foreach (Collider2D col in targetListenColliders)
			{
				triggerStatus.Add (col, false);
			}
		}
	}

	public void addCollider(Collider2D col)
	{
		if (m_targetListenColliders == null)
		{
			m_targetListenColliders = new List<Collider2D> ();
		}
		m_targetListenColliders.Add (col);

		if (triggerOnce)
		{
			triggerStatus.Add (col, false);
		}
	}

	void OnTriggerEnter2D(Collider2D collider)
	{
		Debug.Log ("OnTriggerEnter2D");
		// Matching is by GameObject, so a trigger from any collider on a listened object counts,
		// and an object listed twice invokes the events twice.
		for (int i = 0; i < m_targetListenColliders.Count; i++)
		{
			Collider2D col = m_targetListenColliders [i];
			if (col.gameObject == collider.gameObject)
			{
				Debug.Log ("OnTriggerEnter2D " + collider.name);
				bool triggered = false;
				// Without an entry the value stays false; it is only read when triggerOnce is set.
				triggerStatus.TryGetValue (col, out triggered);
				if (triggerOnce)
				{
					if (!triggered)
					{
						callBack.onTriggerEnter2D.Invoke ();
						callBack2O.onTriggerEnter2D.Invoke (collider.gameObject,gameObject );
						triggerStatus [col] = true;
					}
				}
				else
				{
					callBack.onTriggerEnter2D.Invoke ();
					callBack2O.onTriggerEnter2D.Invoke (collider.gameObject,gameObject );
				}
			}
		}
	}

	void OnTriggerStay2D(Collider2D collider)
	{
		for (int i = 0; i < m_targetListenColliders.Count; i++)
		{
			Collider2D col = m_targetListenColliders [i];
			if (col.gameObject == collider.gameObject)
			{
				Debug.Log ("OnTriggerStay2D " + collider.name);
				callBack.onTriggerStay2D.Invoke ();
				callBack2O.onTriggerStay2D.Invoke (collider.gameObject,gameObject );
			}
		}
	}

	void OnTriggerExit2D(Collider2D collider)
	{
		for (int i = 0; i < m_targetListenColliders.Count; i++)
		{
			Collider2D col = m_targetListenColliders [i];
			if (col.gameObject == collider.gameObject)
			{
				Debug.Log ("OnTriggerExit2D " + collider.name);
				callBack.onTriggerExit2D.Invoke ();
				callBack2O.onTriggerExit2D.Invoke (collider.gameObject,gameObject );
			}
		}
	}

	/// <summary>
	/// triggerStatus keeps the collider's entry, so adding the same collider again with triggerOnce
	/// throws on the duplicate key.
	/// </summary>
	public void removeListenCollider(Collider2D collider)
	{
		m_targetListenColliders.Remove (collider);
	}
}
