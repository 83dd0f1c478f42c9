/*
 * Keeps the player's balance for each currency in a dictionary keyed by currency name, with every
 * price library item starting at zero. AddCount and SubtractMoney change balances and then invoke
 * onMoneyChange so listeners can refresh. The Currency overloads also report to the quest manager,
 * and the subtracting one also reports to achievements. LoadFromSave overwrites balances from a
 * saved JSON object, and ToJson writes them back as strings.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Garmerel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class PlayerMoneyData
{
	public delegate void MoneyChangeDelegate();
	/// <summary>
	/// Invoked after each balance change; UserData.Clean copies it onto the rebuilt money object so
	/// subscribers stay attached.
	/// </summary>
	public MoneyChangeDelegate onMoneyChange;
	
	/// <summary>
	/// Словарник с валютами
	/// </summary>
	private Dictionary<string, int> counts = new Dictionary<string, int>();
	
	public PlayerMoneyData()
	{
		// Seeding every library currency lets the indexer lookups below find those names.
		foreach(var item in PriceLibrary.instance.items)
		{
			counts.Add(item.name, 0);
		}
	}
	
	public void Load(JToken source)
	{
	}

	public void LoadFromSave(JToken source)
	{
		JObject json = JObject.Parse (source.ToString ());
		foreach(KeyValuePair<string, JToken> data in json)
		{
			// Convert.ToInt32 accepts the string values ToJson writes, so "250" becomes 250.
			int value = Convert.ToInt32(data.Value);
			// Keys not in the library are added rather than rejected.
			this.counts[data.Key] = value;
		}
	}
	
	public int GetCount(PriceLibItem currency)
	{
		return GetCount(currency.name);
	}
	
	public int GetCount(string currencyName)
	{
		if (counts.ContainsKey(currencyName))
		{
			return counts[currencyName];
		}
		
		return 0;
	}
	
	public void AddCount(string currency, int delta)
	{
		counts[currency] += delta;
		
		if (onMoneyChange != null)
		{
			onMoneyChange();
		}
	}
	
	public void AddCount(Currency currency, int count)
	{
        QuestManager.instance.ReportAccumulateQuest (true, count);
		if (currency == Currency.Coins)
		{
			counts[PriceLibrary.CURRENCY[0]] += count;
		}
		else if (currency == Currency.Moneys)
		{
			counts[PriceLibrary.CURRENCY[1]] += count;
		}

		if (this.onMoneyChange != null) 
		{
			this.onMoneyChange();
		}
	}

	public bool TestCovers(Price price)
	{
		foreach (var key in price.counts.Keys) 
		{
			// Any price key missing from counts makes the indexer throw instead of returning
			// false.
			if (counts[key] < price.GetCount(key))
				return false;
		}
		
		return true;
	}

	public void SubtractMoney(Price price)
	{
		foreach (var key in price.counts.Keys) 
		{
			// Applies negated amounts with no balance check and fires onMoneyChange once per
			// currency, so callers test with TestCovers first.
			AddCount(key, -price.GetCount(key));
		}
	}

	public bool SubtractMoney(Currency currency, int count)
	{
		// Deducts only when the balance covers the amount; otherwise it returns false with nothing
		// changed and no reports sent.
		if (currency == Currency.Coins && counts[PriceLibrary.CURRENCY[0]] >= count)
		{
			counts[PriceLibrary.CURRENCY[0]] -= count;
			AchievementsManager.instance.WriteAchievemetProgress("Expense", "coins", "none", string.Empty, count);
		}
		else if (currency == Currency.Moneys && counts[PriceLibrary.CURRENCY[1]] >= count)
		{
			counts[PriceLibrary.CURRENCY[1]] -= count;
			AchievementsManager.instance.WriteAchievemetProgress("Expense", "dollars", "none", string.Empty, count);
		}
		else return false;
		QuestManager.instance.ReportAccumulateQuest (false, count);
		
		if (this.onMoneyChange != null) 
		{
			this.onMoneyChange();
		}

		return true;
	}

	public JObject ToJson()
	{
		JObject json = new JObject();
		foreach (var currency in this.counts)
		{
			string key = currency.Key;
			string value = currency.Value.ToString();

			json.Add(key, value);
		}
		return json;
	}
}
