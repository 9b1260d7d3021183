// Stand-in for Prime31's AmazonIAPManager (Amazon Appstore billing): the object that raises the store's
// answers as events. As the store answers on a later frame, each answer asked for by AmazonIAP is raised on
// the next Update of this object, in the order asked; the first answer says the store's SDK is available
// (in test mode). It also keeps the test's pending grant.
#if UNITY_ANDROID
using System;
using System.Collections.Generic;
using UnityEngine;

public class AmazonIAPManager : MonoBehaviour
{
	// The game listens to some answers this store never gives (CS0067: event never raised).
#pragma warning disable 0067
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action<bool> onSdkAvailableEvent;
	public static event Action<string> onGetUserIdResponseEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
#pragma warning restore 0067

	private static AmazonIAPManager s_instance;

	private readonly List<Action> m_answers = new List<Action>();

	/// <summary>
	/// Set by AmazonIAP.TestGrantNextPurchase: the next purchase succeeds.
	/// </summary>
	internal bool grantNextPurchase;

	/// <summary>
	/// The manager object, made on first use and kept across scene loads; the store's SDK comes up with it.
	/// </summary>
	internal static AmazonIAPManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("AmazonIAPManager");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<AmazonIAPManager>();
				s_instance.m_answers.Add(() => { if (onSdkAvailableEvent != null) onSdkAvailableEvent(true); });
			}
			return s_instance;
		}
	}

	private void Update()
	{
		Action[] answers = m_answers.ToArray();
		m_answers.Clear();
		foreach (Action answer in answers)
			answer();
	}

	internal void ItemDataRequestFinished(List<string> unavailableSkus, List<AmazonItem> availableItems)
	{
		m_answers.Add(() => { if (itemDataRequestFinishedEvent != null) itemDataRequestFinishedEvent(unavailableSkus, availableItems); });
	}

	internal void PurchaseSuccessful(AmazonReceipt receipt)
	{
		m_answers.Add(() => { if (purchaseSuccessfulEvent != null) purchaseSuccessfulEvent(receipt); });
	}

	internal void PurchaseFailed(string reason)
	{
		m_answers.Add(() => { if (purchaseFailedEvent != null) purchaseFailedEvent(reason); });
	}

	internal void GetUserIdResponse(string userId)
	{
		m_answers.Add(() => { if (onGetUserIdResponseEvent != null) onGetUserIdResponseEvent(userId); });
	}
}
#endif
