/*
 * Component holding a reference to the Apple purchase provider.
 */
using UnityEngine;
using OnePF;

public class ITunesEventListener : MonoBehaviour { 
	public InAppPurchaseApple inAppManager;
}
