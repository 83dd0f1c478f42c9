using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

/// <summary>
/// Location lib item.
/// </summary>

[System.Serializable]
public class LocationLibItem : BaseLibItem
{
	[SerializeField]
	public string enemyTitle;
    
    [SerializeField]
    public string enemyTitleVP;

	[SerializeField]
    public string throwObjectRP;

    [SerializeField]
    public Speed speed;

    [SerializeField]
    public UnlockData unlockData;

    [SerializeField]
    public Price unlockPrice;

    [SerializeField]
	public int unlockSkin;

    [SerializeField]
    public BundleData bundle;

	/// <summary>
	/// All segments for this location in tutorial game mode
	/// </summary>
	[SerializeField]
	public SegmentRoot segmentsRootTutorial;

	/// <summary>
	/// All segments for this location in first game mode
	/// </summary>
	[SerializeField]
	public SegmentRoot segmentsRootFirst;

	/// <summary>
	/// All segments for this location in simple game mode
	/// </summary>
	[SerializeField]
	public SegmentRoot segmentsRootSimple;

	/// <summary>
	/// All segments for this location in medium game mode
	/// </summary>
	[SerializeField]
	public SegmentRoot segmentsRootMedium;

	/// <summary>
	/// All segments for this location in hard game mode
	/// </summary>
	[SerializeField]
	public SegmentRoot segmentsRootHard;

	/// <summary>
	/// Initializes a new instance of the <see cref="LocationLibItem"/> class.
	/// </summary>
	public LocationLibItem()
	{
		this.segmentsRootTutorial = new SegmentRoot ();
		this.segmentsRootFirst = new SegmentRoot ();
		this.segmentsRootSimple = new SegmentRoot ();
		this.segmentsRootMedium = new SegmentRoot ();
		this.segmentsRootHard = new SegmentRoot ();
	}

	/// <summary>
	/// Get segment data in game mode and with segment id.
	/// </summary>
	/// <returns>The segment data.</returns>
	/// <param name="difficulty">Game mode.</param>
	/// <param name="segmentID">Segment id.</param>
	public SegmentData GetSegmentData(Difficulty difficulty, int segmentID)
	{
		SegmentRoot segmentRoot = null;

		switch (difficulty)
		{
			case Difficulty.Tutorial:
				segmentRoot = this.segmentsRootTutorial;
				break;
			case Difficulty.First:
				segmentRoot = this.segmentsRootFirst;
				break;
			case Difficulty.Simple:
				segmentRoot = this.segmentsRootSimple;
				break;
			case Difficulty.Medium:
				segmentRoot = this.segmentsRootMedium;
				break;
			case Difficulty.Hard:
				segmentRoot = this.segmentsRootHard;
				break;
			default:
				break;
		}

		return segmentRoot.segments.Find( i => i.id == segmentID);
	}
}

/// <summary>
/// Unlock data.
/// </summary>
[System.Serializable]
public class UnlockData
{
    [SerializeField]
    public int locationId;

    [SerializeField]
    public int count;

    public UnlockData(JToken source)
    {
        locationId = (int)source["location"];
        count = (int)source["count"];
    }
}

/// <summary>
/// Segment root. This contains all segments for type level in location.
/// </summary>
[System.Serializable]
public class SegmentRoot
{
	/// <summary>
	/// The segments.
	/// </summary>
	public List<SegmentData> segments;

	/// <summary>
	/// The type of difficulty.
	/// </summary>
	public Difficulty difficulty;
}

/// <summary>
/// Segment data.
/// </summary>
[System.Serializable]
public class SegmentData
{
	/// <summary>
	/// Identifier of segment.
	/// </summary>
	[SerializeField]
	public int id;

	/// <summary>
	/// The type of the block.
	/// </summary>
	[SerializeField]
	public BlockType blockType;

	/// <summary>
	/// The block identifiers. 
	/// </summary>
	[SerializeField]
	public List<int> blocks;

	/// <summary>
	/// Initializes a new instance of the <see cref="SegmentData"/> class.
	/// </summary>
	public SegmentData()
	{
		blocks = new List<int>();
	}
}

/// <summary>
/// Bundle data
/// </summary>
[System.Serializable]
public class BundleData
{
    [SerializeField]
    public string url;

    [SerializeField]
    public string crc;

    public BundleData(JToken source)
    {
        if (source == null)
        {
            return;
        }
        if (source["file"] != null)
        {
            url = (string)source["file"];
        }
        if (source["crc"] != null)
        {
            crc = (string)source["crc"];
        }
    }
}

/// <summary>
/// Speed of the run in location.
/// </summary>
[System.Serializable]
public class Speed
{
	public float min;
	public float max;
	public float deltaSpeed;
	public float deltaSpeedUp;
}

public enum Difficulty
{
	Undefined,
	Tutorial,
	First,
	Simple,
	Medium,
	Hard
}

public enum BlockType
{
	Undefined,
	First,
	Common,
	Special,
	Transport
}
