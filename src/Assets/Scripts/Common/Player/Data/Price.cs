/*
 * Holds an amount per currency name, filled from a JSON token keyed by the names in
 * PriceLibrary.CURRENCY, and remembers the last currency set as defaultCurrency.
 */
using Newtonsoft.Json.Linq;
using PriceDict;
using UnityEngine;

[System.Serializable]
public class Price
{
	[SerializeField]
	private string defaultCurrency;
	[SerializeField]
	public StringIntDict counts;

	public Price (JToken source = null)
	{
		counts = new StringIntDict ();
		// A null token or an empty JSON array means no price and leaves counts empty.
		if (source == null || source.ToString () == "[]") {
			return;
		}

		foreach (string token in PriceLibrary.CURRENCY) {
			if (source [token] == null) {
				continue;
			}
			SetManual (token, (int)source [token]);
		}
	}

	public void SetManual (string currency, int count)
	{
		counts.Set (currency, count);
        defaultCurrency = currency;
	}

	public void SetManual (int currencyId, int count)
	{
        // Id 1 maps to the first currency name; any other id maps to the second.
        string currency = currencyId == 1 ? PriceLibrary.CURRENCY[0] : PriceLibrary.CURRENCY[1];
		this.counts.Set (currency, count);
        defaultCurrency = currency;
    }

	public int count {
		get {
			// Prefers the first currency and falls back to the second when the first is zero.
			return counts.GetValue(PriceLibrary.CURRENCY[0]) != 0 ? 
				counts.GetValue(PriceLibrary.CURRENCY[0]) : counts.GetValue(PriceLibrary.CURRENCY[1]);
		}
	}

    public int GetCount(string currency)
    {
        return counts.GetValue(currency) != 0 ? counts.GetValue(currency) : 0;
    }
}
