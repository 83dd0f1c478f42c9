/*
 * Pickup cell that runs a handler when the player enters it, based on player and boost state; each
 * default handler just recycles the object. While the player already has a boost, only collectable
 * pickups react, and isAvailable reports the same rule.
 */
using UnityEngine;

public class Boost : Cell {

    public bool isCollectable;

    protected virtual void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "Player")
        {
            // A non-collectable boost is ignored while any primary boost is active.
            if (!isCollectable && Player.Contollers.character.primaryBoost.currentState != BoostState.None) 
            {
                return;
            }

            // These checks are separate ifs, so running with a Special boost calls both OnRun and
            // OnRocket.
            if (Player.Contollers.state.currentState == PlayerState.Run)
            {
                OnRun();
            }
            if (Player.Contollers.state.currentState == PlayerState.Jump || Player.Contollers.state.currentState == PlayerState.FallDownKick)
            {
                OnJump();
            }

            if (Player.Contollers.character.primaryBoost.currentState == BoostState.Special)
            {
                OnRocket();
            }
        }
    }

    public bool isAvailable()
    {
        // True with no active primary boost, or whenever the pickup is collectable.
        bool isCorrect = false;
        if (Player.Contollers.character.primaryBoost.currentState == BoostState.None)
            isCorrect = true;
        else if (isCollectable) isCorrect = true;
        return isCorrect;
    }

    protected virtual void OnRun()
    {
        this.DestroyEffect();
    }

    protected virtual void OnJump()
    {
        this.DestroyEffect();
    }

    protected virtual void OnGod()
    {
        this.DestroyEffect();
    }

    protected virtual void OnRocket()
    {
        this.DestroyEffect();
    }

    protected virtual void DestroyEffect()
    {
        gameObject.Recycle();
    }
}
