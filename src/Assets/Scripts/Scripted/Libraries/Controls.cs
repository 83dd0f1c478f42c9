/*
 * Holds global tuning values and service addresses, reached through a static instance that Init
 * sets. Unlike the item libraries it has no base class and no id lookup. The Url property supplies
 * the base address that each GetPictureUrl prepends to a relative picture path, so Init must run
 * before any picture address is built, or Controls.instance is null and the access throws.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Controls library.
/// </summary>

[System.Serializable]
public class Controls
{
    [SerializeField]
    public string staticUrl;
    [SerializeField]
    public string tryStaticUrl;

    [SerializeField]
    public float staminaDelayTimer;
    [SerializeField]
    public float staminaDecreaseTimer;

	[SerializeField]
	public int maxDropUnbreakable;
    [SerializeField]
    public int maxDropBreakable;

    [SerializeField]
    public int maxDropRunawayBot;
    [SerializeField]
    public int maxDropComingBot;

    [SerializeField]
    public float maxSpeedRunawayBot;
    [SerializeField]
    public float deltaSpeedRunawayBot;

    [SerializeField]
    public int transportBotAmmunitionCount;
    [SerializeField]
    public int transportBotSpawnFrequency;

    [SerializeField]
    public int[] questChangePrices;

    [SerializeField]
    public Price firstRestartPrice;

    [SerializeField]
    public int restartDeltaPrice;

    [SerializeField]
    public int underConstructionLocation;

    [SerializeField]
    public int rateAppTimeout;

    [SerializeField]
    public bool needShowRate;

    [SerializeField]
    public List<string> happyTime;

    [SerializeField]
    public string questNotyfiTime;

    [SerializeField]
    public bool logAvailable;

    [SerializeField]
    public int socialAward;

    [SerializeField]
    public string supportPage;

    [SerializeField]
    public string FBGroup;

    [SerializeField]
    public string VKGroup;

    [SerializeField]
    public string VKGroupID;

    public static Controls instance { get; private set; }

    public void Init()
    {
        instance = this;
    }

    public string Url
    {
        get
        {
            // Debug.isDebugBuild is true in the editor and in development builds, so those use
            // tryStaticUrl while release builds use staticUrl.
            if (Debug.isDebugBuild)
            {
                return tryStaticUrl;
            }

            return staticUrl;
        }
    }
}
