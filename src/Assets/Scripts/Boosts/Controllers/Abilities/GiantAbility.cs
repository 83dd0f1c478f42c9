/*
 * Giant power-up. For a duration read from the boost library at the user's Giant level,
 * primaryBoost is held in Special, the collider is tripled, the animator's isSpecial flag is set
 * and the sprite pulses. Stamina UI, run sound and speed are adjusted at the start. The finish
 * action puts the collider, sorting orders, renderer and shadow back and recalculates speed.
 */
using System;
using Garmerel.Components.Animation;
using UnityEngine;

public class GiantAbility : IAbility {
    private const int scaleSize = 3;

    private PlayerController _playerController;

    private float duration;
    private SpriteRenderer abilityRenderer;
    private Vector2 defaultColliderSize;

    public GiantAbility(PlayerController playerController) {
        this._playerController = playerController;
        int boostLevel = UserData.instance.boosts.GetCurrentLevel((int)BoostType.Giant);
        duration = BoostLibrary.instance.GetItem ((int)BoostType.Giant).GetEfficiency (boostLevel).efficiency;
        abilityRenderer = _playerController.transform.FindChild ("sprite").GetComponent<SpriteRenderer> ();
        // Captured at construction and used to restore the collider, e.g. 1 by 2 grows to 3 by 6
        // and returns to 1 by 2.
        defaultColliderSize = _playerController.GetComponent<BoxCollider2D> ().size;
    }

    #region IAbility implementation

    public float Duration {
        get {
            return duration;
        }
        set {
            duration = value; 
        }
    }

    public SpriteRenderer Renderer {
        get {
            return abilityRenderer;
        }
        set {
            abilityRenderer = value;
        }
    }

    #endregion

    private Action stateFinishAction;

    public void Activate (){

        // Special is shared with RocketAbility, so either blocks the other. This guard also stops
        // the collider being tripled twice into 9 times its size.
        if (_playerController.primaryBoost.currentState == BoostState.Special) {
            return;
        }

        stateFinishAction = delegate {
            Debug.Log ("FINISH GIANT MODE");
            AudioManager.instance.PlayRun ();
            abilityRenderer.GetComponent<Alpha> ().StopPingPong ();
            _playerController.animator.SetBool ("isSpecial", false);
            _playerController.gameObject.GetComponent<BoxCollider2D> ().size = defaultColliderSize;
            _playerController.animator.StopPlayback ();
            abilityRenderer.sortingOrder = 1;
            _playerController.magnetAbility.Renderer.sortingOrder = 1;
            _playerController.Renderer.enabled = true;
            _playerController.shadow.transform.localPosition = _playerController.DefaultShadowOffset;

            _playerController.SpeedChangeAction ();

            LevelStatistics.Instance.BoostFinish ();
        };

        Action stateAction = () => abilityRenderer.GetComponent<Alpha> ().PingPong ();

        _playerController.primaryBoost.SetState (
            BoostState.Special, 
            _playerController.primaryBoost.PerformTransition (duration, BoostState.Empty, stateFinishAction, stateAction), 
            stateFinishAction
        );

        Player.Contollers.ui.DecreaseStamina (0f, duration);

        AudioManager.instance.StopRun ();
        AudioManager.instance.PlaySound (AudioClips.Rocket);
        // Runs after SetState, so speed is recalculated with Special already set.
        _playerController.SpeedChangeAction ();

        abilityRenderer.sortingOrder = 2;
        _playerController.magnetAbility.Renderer.sortingOrder = 1;
        _playerController.gameObject.GetComponent<BoxCollider2D> ().size *= scaleSize;
        _playerController.animator.SetBool ("isSpecial", true);
    }

}
