using System;
using System.Collections.Generic;
using UnityEngine;


public class CallChain
{
    List <Action> list = new List<Action>();
    int           completeChains;
    Action        completeCallback;
    
    public CallChain(Action completeCallback = null)
    {
        this.completeCallback = completeCallback;
    }
    
    /// <summary>
    /// Добавить действие
    /// </summary>
    /// <param name="action"></param>
    public void AddChain(Action action)
    {
        list.Add(action);
    }
    
    /// <summary>
    /// Запуск цепочки
    /// </summary>
    public void Start()
    {        
        StartNextChain();
    }
    
    /// <summary>
    /// Событие сообщающее о том, что одна из цепочек выполнена
    /// </summary>
    public void ChainComplete()
    {
        completeChains++;
        StartNextChain();
    }

    /// <summary>
    /// Запуск цепочки
    /// </summary>
    private void StartNextChain()
    {
        if (list.Count > completeChains)
        {
            list[completeChains].Invoke();
        }
        else
        {
            list.Clear();
            completeChains = 0;

            if (completeCallback != null) completeCallback();

            completeCallback = null;
        }
    }
}
