/*
 * Keeps the owned skin ids and the selected skin, starting with skin 2 for both, and round-trips
 * them through a JSON object with "ids" and "current" keys.
 */
using UnityEngine;
using System.Collections.Generic;
using Garmerel;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class PlayerSkinsData 
{
	private const int DEFAULT_SKIN = 2;
	
    private int currentSkin;

	private List<int> skins = new List<int>();
	
	public PlayerSkinsData()
	{
		skins.Add(DEFAULT_SKIN);

        currentSkin = DEFAULT_SKIN;
	}
	
	public void AddNewSkin(int skinId)
	{
		// Ignores ids already owned, so the list holds no duplicates.
		if (this.skins.IndexOf(skinId) < 0)
		{
			this.skins.Add(skinId);
		}
	}

	public void SetSkin (int skinId) 
	{
		this.currentSkin = skinId;
	}
	
	public int GetCurrentSkin() 
	{
		return this.currentSkin;
	}

	public int GetDefaultSkin()
	{
		return DEFAULT_SKIN;
	}
	
	public List<int> GetAvailableSkins()
	{
		// Returns a copy, so callers cannot change the owned list.
		return new List<int>(this.skins);
	}

	public void LoadFromSave (JToken source)
	{
		// Replaces the list wholesale, so a save without skin 2 leaves it unowned.
		this.skins = source["ids"].ToObject<List<int>>();
		this.currentSkin = (int)source["current"];
	}

	public JObject ToJson ()
	{
		JObject items = new JObject ();
		JArray skins = new JArray ();
		foreach (var skin in this.skins) {
			skins.Add(skin);
		}
		items.Add ("ids", skins);
		items.Add ("current", this.currentSkin);
		return items;
	}
}
