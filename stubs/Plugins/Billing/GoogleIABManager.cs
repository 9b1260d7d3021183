// Stand-in for Prime31's GoogleIABManager (Google Play billing): the object that raises the store's answers
// as events. As the store answers on a later frame, each answer asked for by GoogleIAB is raised on the next
// Update of this object, in the order asked. It also keeps the store's side: the purchases the player owns
// (none, unless a test's own call granted one) and the test's pending grant.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GoogleIABManager : MonoBehaviour
{
	// The game listens to some answers this store never gives (CS0067: event never raised).
#pragma warning disable 0067
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;
#pragma warning restore 0067

	private static GoogleIABManager s_instance;

	private readonly List<Action> m_answers = new List<Action>();

	/// <summary>
	/// Purchases the store holds for the player and not yet consumed.
	/// </summary>
	internal readonly List<GooglePurchase> owned = new List<GooglePurchase>();

	/// <summary>
	/// Set by GoogleIAB.TestGrantNextPurchase: the next purchase succeeds.
	/// </summary>
	internal bool grantNextPurchase;

	/// <summary>
	/// The manager object, made on first use and kept across scene loads.
	/// </summary>
	internal static GoogleIABManager Instance
	{
		get
		{
			if (s_instance == null)
			{
				GameObject go = new GameObject("GoogleIABManager");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<GoogleIABManager>();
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

	internal void BillingSupported()
	{
		m_answers.Add(() => { if (billingSupportedEvent != null) billingSupportedEvent(); });
	}

	internal void PurchaseSucceeded(GooglePurchase purchase)
	{
		m_answers.Add(() => { if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase); });
	}

	internal void PurchaseFailed(string reason)
	{
		m_answers.Add(() => { if (purchaseFailedEvent != null) purchaseFailedEvent(reason); });
	}

	internal void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		m_answers.Add(() => { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus); });
	}

	internal void ConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		m_answers.Add(() => { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase); });
	}

	internal void ConsumePurchaseFailed(string reason)
	{
		m_answers.Add(() => { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(reason); });
	}
}
