/*
 * Checks each frame whether the shop has a price for its product identifier and disables itself
 * once one is found; assigning ProductIdentifier re-enables the check.
 */
using UnityEngine;

public class InAppPriceDisplay : MonoBehaviour
{
	private const float TextUpdateInterval = 0.25f;
	private readonly string[] LoadingStages = { ".", "..", "...", ".." };
	
	private string productIdentifier;
	private bool loading = true;
	private int loadingStage;
	private float lastTextSwitch;

	public string ProductIdentifier
	{
		get { return productIdentifier; }
		set
		{
			productIdentifier = value;
			loading = true;
			enabled = true;
		}
	}


	void Start()
	{
	}
	
	void Update()
	{
		if (!loading)
			return;
			
		// loading is cleared as soon as an identifier is set, even when GetPrice returns an empty
		// string for a product with no price yet.
		if (productIdentifier != null && productIdentifier.Length > 0)
		{
			loading = false;
			string price = InAppPurchase.instance.GetPrice(productIdentifier);
			if (price.Length > 0)
			{
				loading = false;
				enabled = false;
			}
		}
		
		if (loading)
		{
			if (Time.realtimeSinceStartup - lastTextSwitch > TextUpdateInterval)
			{
				lastTextSwitch = Time.realtimeSinceStartup;
				if (productIdentifier != null && productIdentifier.Length > 0)
				{
					loadingStage++;
					// The stage index runs 0, 1, 2, 3 and then wraps back to 0.
					if (loadingStage >= LoadingStages.Length)
						loadingStage = 0;
				}
			}
		}
	}
}
