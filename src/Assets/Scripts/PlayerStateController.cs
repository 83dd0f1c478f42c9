/*
 * Gives StateController PlayerState-typed accessors and a guard. While previousState is Die and
 * Reset has not been called, SetState returns without changing the state. Entering Die clears the
 * reset flag again, and each accepted change is reported through onStateChange.
 */
using UnityEngine;

public class PlayerStateController : StateController
{
    public delegate void StateChange(PlayerState state);

    private bool resetFlag;

    public StateChange onStateChange;

    public new PlayerState previousState
    {
        get { return (PlayerState)previousStateID; }
    }

    public new PlayerState currentState
    {
        get { return (PlayerState)currentStateID; }
        private set { }
    }

    public override void SetState(object state)
    {
        if (previousState == PlayerState.Die && !resetFlag)
        {     
            currentState = PlayerState.Die;
            return;
        }
        base.SetState(state);

        if (currentState == PlayerState.Die)
            resetFlag = false;

        if (onStateChange != null)
            onStateChange((PlayerState)((int)state));
    }

    public void Reset()
    {
        resetFlag = true;
    }

}
