using UnityEngine;

[System.Serializable]
public class QuestIcon
{
    public string questType;
    public Sprite sprite;
}
