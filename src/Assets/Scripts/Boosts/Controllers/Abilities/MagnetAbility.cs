/*
 * Magnet power-up. For a duration read from the boost library at the user's Magnet level,
 * additionalBoost is put into WithMagnet while the magnet overlay is shown and pulses. Because it
 * uses additionalBoost rather than primaryBoost, it can run alongside bubble, giant or rocket
 * mode.
 */
using System;
using Garmerel.Components.Animation;
using UnityEngine;

public class MagnetAbility : IAbility {
    private PlayerController _playerController;

    private float duration;
    private SpriteRenderer abilityRenderer;

    public MagnetAbility(PlayerController playerController) {
        this._playerController = playerController;
        int boostLevel = UserData.instance.boosts.GetCurrentLevel((int)BoostType.Magnet);

        duration = BoostLibrary.instance.GetItem ((int)BoostType.Magnet).GetEfficiency (boostLevel).efficiency;
        abilityRenderer = _playerController.GetBoostAnim ("magnet").gameObject.GetComponent<SpriteRenderer> ();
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

    public void Activate (){

        // Only hides the overlay and records the end in LevelStatistics; the magnet changes
        // nothing else on the player that would need restoring.
        System.Action stateFinishAction = () => {
            _playerController.GetBoostAnim ("magnet").gameObject.GetComponent<Alpha> ().StopPingPong ();
            _playerController.GetBoostAnim ("magnet").gameObject.SetActive (false);
            LevelStatistics.Instance.BoostFinish ();
        };

        System.Action stateAction = () => _playerController.GetBoostAnim ("magnet").gameObject.GetComponent<Alpha> ().PingPong ();

        // There is no state guard here, so a second pickup calls SetState again with a fresh
        // transition of the full duration.
        _playerController.additionalBoost.SetState (
            BoostState.WithMagnet, 
            _playerController.additionalBoost.PerformTransition (duration, BoostState.Empty, stateFinishAction, stateAction), 
            stateFinishAction
        );

        AudioManager.instance.PlaySound (AudioClips.Magnet);
        _playerController.GetBoostAnim ("magnet").gameObject.SetActive (true);
    }

}
