using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PlatformAction lib item
/// </summary>

[System.Serializable]
public class PlatformActionLibItem : BaseLibItem
{
    [SerializeField]
    public List<string> message;

    [SerializeField]
    public List<PlatformActionWallpost> wallpost;
}

/// <summary>
/// Some data fot wallpost social network
/// </summary>
[System.Serializable]
public class PlatformActionWallpost
{
    /// <summary>
    /// Title of wallpost
    /// </summary>
    [SerializeField]
    public string title;

    /// <summary>
    /// Description of wallpost
    /// </summary>
    [SerializeField]
    public string description;

    /// <summary>
    /// String constant picture key
    /// </summary>
    [SerializeField]
    public string picture;

    /// <summary>
    /// Picture url
    /// </summary>
    [SerializeField]
    public string pictureUrl;
}
