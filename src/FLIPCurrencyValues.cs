/// <summary>
/// An amount for each currency (InventoryManager.CurrencyType: Bucks, Coins), as reported with a
/// purchase. Currencies not set hold 0.
/// </summary>
public class FLIPCurrencyValues
{
	/// <summary>
	/// One slot per InventoryManager.CurrencyType value (Bucks = 0, Coins = 1).
	/// </summary>
	private const int CurrencyCount = 2;

	private readonly int[] amounts = new int[CurrencyCount];

	public FLIPCurrencyValues()
	{
	}

	public FLIPCurrencyValues(int currency, int amount)
	{
		SetAmount(currency, amount);
	}

	public void SetAmount(int currency, int amount)
	{
		amounts[currency] = amount;
	}
}
