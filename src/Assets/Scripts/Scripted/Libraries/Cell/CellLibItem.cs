/*
 * Describes one cell kind: its point value and a set of obstacle flags stored as plain serialized
 * booleans.
 */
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

[System.Serializable]
public class ObstacleProperty
{
    public bool isJumpable;
    public bool isBreakable;
    public bool isMovable;
    public bool isPit;
    public bool isDestroyableByJump;
}
