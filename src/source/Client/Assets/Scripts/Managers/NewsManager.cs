/*
 * Holds a list of news items parsed from a JSON token and shows them one at a time through
 * WindowsDelegate. ShowNews displays the first item and removes it when its window finishes. It
 * then recurses until the list is empty and invokes the callback once at the end.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;
using Utilities;

public class NewsManager
{
    private static readonly NewsManager _instance = new NewsManager();

    private List<NewsData> list = new List<NewsData>();

    public static NewsManager instance
    {
        get
        {
            return _instance;
        }
    }

    public void Load(JToken token)
    {
        // A null token keeps the previously loaded items; only a non-null token clears and
        // replaces them.
        if (token == null)
        {
            return;
        }

        list.Clear();

        foreach (var t in token)
        {
            var newsData = new NewsData(t);
            list.Add(newsData);
        }
    }

    public void ShowNews(Action callback = null)
    {
        if (list.Count == 0)
        {
            if (callback != null) callback();
            return;
        }

        NewsData news = list[0];

        WindowsDelegate.instance.ShowNews(news, () =>
        {
            this.list.Remove(news);
            ShowNews(callback);
        });
    }

    public void RemoveNews(int newsID)
    {
        this.list.Remove(this.list.Find(i => i.id == newsID));
    }
}
