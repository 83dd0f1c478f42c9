/*
 * Concrete Unity-serializable string-to-int dictionary and pair types for prices; Set(key, value)
 * wraps both in a pair for the base Set.
 */
using System;
using UnityEngine;

namespace PriceDict
{
	[Serializable]
	public class StringIntDict : SerializeDictionary<string, int, StringIntPair>
	{
		public StringIntDict()
		{}

		public void Set(string key, int value)
		{
			this.Set(new StringIntPair(key, value));
		}
	}
	
	[Serializable]
	public class StringIntPair : SerializeKeyAndValue<string, int>
	{
		public StringIntPair (string key, int value)
			: base(key, value)
		{}
	}
}
