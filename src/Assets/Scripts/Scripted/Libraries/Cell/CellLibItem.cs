using UnityEngine;

/// <summary>
/// Cell lib item.
/// </summary>

[System.Serializable]
public class CellLibItem : BaseLibItem 
{
    [SerializeField]
    public int points;

    [SerializeField]
    public ObstacleProperty obstacleProperty;
}
