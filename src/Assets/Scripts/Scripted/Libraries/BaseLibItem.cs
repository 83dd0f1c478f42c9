using UnityEngine;

/// <summary>
/// Base lib item.
/// </summary>

[System.Serializable]
public abstract class BaseLibItem
{
    [SerializeField]
	public string title;

    [SerializeField]
    public int id;
}
