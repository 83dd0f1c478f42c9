/*
 * Serializable pair of a Currency and a count; the empty constructor lets a serializer build it
 * before setting fields.
 */
using System;

[Serializable]
public class QuestDrop
{
    [UnityEngine.SerializeField]
    public Currency currency;
    [UnityEngine.SerializeField]
    public int count;

    public QuestDrop(Currency currency, int count)
    {
        this.currency = currency;
        this.count = count;
    }

    public QuestDrop()
    {

    }
}
