/*
 * Extends StateController for boost states. At most one tracked transition coroutine runs at a
 * time, plus an optional timeout coroutine that fires two seconds before the transition's duration
 * ends. Callers build a transition with PerformTransition and pass it to SetState. SetState first
 * runs the old boost's pending runtime action and stops its coroutine, then starts the new one.
 */
using System;
using System.Collections;
using UnityEngine;

public class BoostStateController : StateController
{
    public new BoostState previousState
    {
        get { return (BoostState)previousStateID; }
    }

    public new BoostState currentState
    {
        get { return (BoostState)currentStateID; }
    }

    private Action runtimeAction;
    private Action runtimeTimeOutAction;

    private IEnumerator lastTransition;
    private IEnumerator timeOutTransition;

    private float lastDuration;
    private object lastPerformState;

    /// <summary>
    /// The action is kept until this boost is replaced, and then run before the new state takes
    /// over. Setting the same state again also runs the pending action first.
    /// </summary>
    public void SetState(object state, IEnumerator transition, Action action = null)
    {
        if ((int) state == currentStateID && runtimeAction != null)
        {            
            runtimeAction();
            runtimeAction = null;
        }
        if (currentState != BoostState.Empty)
        {
            if (runtimeAction != null)
            {
                runtimeAction();
                runtimeAction = null;
            }
            StopCoroutine(lastTransition);            
        }
       
        runtimeAction = action;
        SetState(state);

        lastTransition = transition;
        StartCoroutine(transition);
    }   

    /// <summary>
    /// Waits the given time, then runs the action and clears the timeout fields; with a null
    /// action, the fields are left as they were.
    /// </summary>
    private IEnumerator TimeOut(float time, Action action)
    {
        yield return new WaitForSeconds(time);
        if (action != null)
        {
            action();
            timeOutTransition = null;
            runtimeTimeOutAction = null;
        }
    }

    /// <summary>
    /// Any earlier timeout coroutine is stopped. With a timeoutAction and a duration of 10, the
    /// timeout fires after 8 seconds.
    /// </summary>
    public override IEnumerator PerformTransition(float duration, object state, Action action = null, Action timeoutAction = null)
    {
        lastDuration = duration;
        lastPerformState = state;

        if (timeOutTransition != null)
        {
            StopCoroutine(timeOutTransition);
            timeOutTransition = null;
        }

        if (timeoutAction != null)
        {   
            if (timeOutTransition != null)
            {
                StopCoroutine(timeOutTransition);
                runtimeTimeOutAction();
                runtimeTimeOutAction = null;
                timeOutTransition = null;
            } 
            runtimeTimeOutAction = timeoutAction;
            float offset = duration - 2f;
            timeOutTransition = TimeOut(offset, timeoutAction);
            StartCoroutine(timeOutTransition);                
        }

        return base.PerformTransition(duration, state, action);
    }

    public void StopCurrentTransitions()
    {
        if(lastTransition != null)
            StopCoroutine(lastTransition);

        if (timeOutTransition != null)
            StopCoroutine(timeOutTransition);
    }

    /// <summary>
    /// Restarts the stored transition for the time left. With lastDuration 10 and processTime 4, a
    /// new 6-second transition runs, reusing the stored state and actions.
    /// </summary>
    public void ResetMainTransition()
    {
        float duration = lastDuration - processTime;
        lastTransition = PerformTransition(duration ,lastPerformState, runtimeAction, runtimeTimeOutAction);
        StartCoroutine(lastTransition);
    }

    /// <summary>
    /// Runs both pending actions without clearing them, so a later SetState can run runtimeAction
    /// again.
    /// </summary>
    public void PerformRuntimeActions()
    {
        if (runtimeTimeOutAction != null)
            runtimeTimeOutAction();
        if (runtimeAction != null)
            runtimeAction();
    }
}
