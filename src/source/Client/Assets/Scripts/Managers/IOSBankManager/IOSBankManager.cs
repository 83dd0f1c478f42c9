/*
 * Provides a lazily created single IOSBankManager instance; the class declares no other members.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class IOSBankManager
{		
	private static IOSBankManager _instance;
	public static IOSBankManager instance
	{
		get 
		{
			if (_instance == null)
			{
				_instance = new IOSBankManager();
			}
			return _instance;
		}
	}
}
