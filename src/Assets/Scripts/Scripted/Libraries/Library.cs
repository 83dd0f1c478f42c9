/*
 * Unity asset that bundles one instance of each library plus Controls, together with a version
 * number. It only stores them: nothing here calls their Init methods, and each must run before its
 * static instance is usable.
 */
using UnityEngine;

/// <summary>
/// Library asset.
/// </summary>
[System.Serializable]
public class LibraryAsset : ScriptableObject
{
    [SerializeField]
    public int version;

    [SerializeField]
    public PriceLibrary price;

    [SerializeField]
    public LocationLibrary location;

    [SerializeField]
    public CellLibrary cell;
    
    [SerializeField]
    public TemplateLibrary template;
    
    [SerializeField]
    public GTemplateLibrary gTemplate;

    [SerializeField]
    public BoostLibrary boost;

    [SerializeField]
    public SkinLibrary skin;

    [SerializeField]
    public BuffLibrary buff;

    [SerializeField]
    public Controls controls;

    [SerializeField]
    public QuestLibrary quests;

    [SerializeField]
    public BankLibrary bank;

    [SerializeField]
    public AchievementsLibrary achievements;

    [SerializeField]
    public PlatformActionLibrary platformAction;
}
