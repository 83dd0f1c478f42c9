using System;
using System.Collections;
using UnityEngine;

public class StateController : MonoBehaviour
{
    public int previousStateID;
    public int currentStateID;

    public float processTime;

    public virtual void SetState(object state)
    {
        previousStateID = currentStateID;
        currentStateID = (int)state;
    }

    public virtual IEnumerator PerformTransition(float duration, object state, Action action = null, Action timeoutAction = null)
    {
        processTime = 0;
        while (processTime < duration)
        {
            yield return null;
            processTime += Time.deltaTime;
        }

        SetState(state);

        if (action != null)
            action();
    }
}
