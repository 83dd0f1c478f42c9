/*
 * Scene component holding shared billing state as statics; on Start it records itself as instance
 * and starts Android billing setup only when the internet is available.
 */
using UnityEngine;

public class BankManager : MonoBehaviour
{
	private static BankManager _instance;
	public static BankManager instance
	{
		get 
		{
			return _instance;
		}
	}
	public static bool isInited = false;

	/// <summary>
	/// Moves to pending, success or failed as AndroidBankManager runs inventory queries.
	/// </summary>
	public static productRetrieveStates productRequestState = productRetrieveStates.not_called;
	
	public enum productPurchaseResults
	{
		success,
		canceled,
		failed
	}

	public enum productRetrieveResults
	{
		success,
		connection_problems,
		cant_purchase
	}

	public enum productRetrieveStates
	{
		success,
		not_called,
		pending,
		cant_connect,
		cant_purchase,
		failed
	}
    
	public Sprite[] icons;
	
	public static bool IsPending
	{
		get
		{
			return productRequestState == productRetrieveStates.pending;
		}
	}
    	
	// Use this for initialization
	void Start ()
	{
		Init();
    }
	
	public void Init()
    {
        // instance stays null until this runs.
        _instance = this;

		if (InternetHelper.Available())
		{
			AndroidBankManager.instance.Init();
		}
	}
}
