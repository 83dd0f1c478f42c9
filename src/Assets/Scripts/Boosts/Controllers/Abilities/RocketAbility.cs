/*
 * Rocket power-up. For a duration read from the boost library at the user's Rocket level,
 * primaryBoost is held in Special, the player sprite is hidden behind the pulsing rocket overlay,
 * and vertical speed is raised above the normal maximum. The previous speed is stored in
 * prevVerticalSpeed and written back by the finish action, which also restores sorting orders,
 * shadow, renderer, run sound and speed.
 */
using System;
using Garmerel.Components.Animation;
using UnityEngine;

public class RocketAbility : IAbility {
    /// <summary>
    /// Added to Player.Data.maxSpeed, e.g. maxSpeed 8 gives a rocket speed of 11.
    /// </summary>
    private const float rocketNitro = 3f;

    private PlayerController _playerController;

    private float duration;
    private SpriteRenderer abilityRenderer;

    public RocketAbility(PlayerController playerController) {
        this._playerController = playerController;
        int boostLevel = UserData.instance.boosts.GetCurrentLevel((int)BoostType.Rocket);
        duration = BoostLibrary.instance.GetItem ((int)BoostType.Rocket).GetEfficiency (boostLevel).efficiency;
        abilityRenderer = _playerController.GetBoostAnim ("rocket").gameObject.GetComponent<SpriteRenderer> ();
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

    /// <summary>
    /// Speed from just before activation; the finish action writes it back.
    /// </summary>
    private float prevVerticalSpeed;

    public void Activate (){

        // Without this guard a second activation would save the boosted speed here, and the finish
        // would leave the player at rocket speed.
        if (_playerController.primaryBoost.currentState == BoostState.Special) {
            return;
        }

        System.Action stateFinishAction = () => {

            AudioManager.instance.PlayRun ();
            _playerController.GetBoostAnim ("rocket").gameObject.GetComponent<Alpha> ().StopPingPong ();
            _playerController.GetBoostAnim ("rocket").gameObject.SetActive (false);
            _playerController.animator.StopPlayback ();
            abilityRenderer.sortingOrder = 1;
            _playerController.magnetAbility.Renderer.sortingOrder = 1;
            _playerController.Renderer.enabled = true;
            _playerController.shadow.transform.localPosition = _playerController.DefaultShadowOffset;
            _playerController.verticalSpeed = prevVerticalSpeed;

            _playerController.SpeedChangeAction ();

            LevelStatistics.Instance.BoostFinish ();
        };

        System.Action stateAction = () => _playerController.GetBoostAnim ("rocket").gameObject.GetComponent<Alpha> ().PingPong ();

        _playerController.primaryBoost.SetState (
            BoostState.Special, 
            _playerController.primaryBoost.PerformTransition (duration, BoostState.Empty, stateFinishAction, stateAction), 
            stateFinishAction
        );

        Player.Contollers.ui.DecreaseStamina (0f, duration);

        AudioManager.instance.StopRun ();
        AudioManager.instance.PlaySound (AudioClips.Rocket);
        prevVerticalSpeed = _playerController.verticalSpeed;
        _playerController.verticalSpeed = Player.Data.maxSpeed + rocketNitro;

        _playerController.SpeedChangeAction ();

        // A relative shift down by 0.6; the finish action resets to DefaultShadowOffset rather
        // than adding it back.
        _playerController.shadow.transform.localPosition -= new Vector3 (0f, 0.6f, 0f);
        _playerController.GetBoostAnim ("rocket").gameObject.SetActive (true);
        _playerController.animator.SetBool ("isJumping", false);
        // The animator goes into playback mode and the player sprite is hidden, leaving only the
        // rocket overlay visible.
        _playerController.animator.StartPlayback ();
        _playerController.Renderer.enabled = false;

        abilityRenderer.sortingOrder = 2;
        _playerController.magnetAbility.Renderer.sortingOrder = 1;
    }

}
