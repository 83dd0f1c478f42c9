/*
 * Implements IAbility with plain auto-properties for Duration and Renderer that hold whatever
 * values callers assign.
 */
using UnityEngine;

public class ShieldAbility : IAbility {

    #region IAbility implementation
    public float Duration {
        get;
        set;
    }

    public SpriteRenderer Renderer {
        get;
        set;
    }

    #endregion

    public void Activate (){

    }
}
