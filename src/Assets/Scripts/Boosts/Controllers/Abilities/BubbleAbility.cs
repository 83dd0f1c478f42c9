/*
 * Bubble power-up for the player. Its duration comes from the boost library at the user's Bubble
 * level, and Activate holds primaryBoost in InBubble for that long. While it is active, the
 * animator is frozen on noFogFrame, the sprite is scaled to 1.2 and drawn on sorting layer 7 with
 * the magnet renderer, the shadow is shifted and widened, and the godMode overlay pulses. The
 * finish action sets absolute defaults back rather than undoing each change.
 */
using System;
using Garmerel.Components.Animation;
using UnityEngine;

public class BubbleAbility : IAbility {
    private PlayerController _playerController;

    private float duration;
    private SpriteRenderer abilityRenderer;

    public BubbleAbility(PlayerController playerController) {
        this._playerController = playerController;
        int boostLevel = UserData.instance.boosts.GetCurrentLevel((int)BoostType.Bubble);
        duration = BoostLibrary.instance.GetItem ((int)BoostType.Bubble).GetEfficiency (boostLevel).efficiency;
        abilityRenderer = _playerController.GetBoostAnim ("godMode").gameObject.GetComponent<SpriteRenderer> ();

        // Captured once so each activation restarts the overlay from the same sprite.
        renderFirstFrame = abilityRenderer.sprite;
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

    private Sprite renderFirstFrame;

    private Action stateFinishAction;

    public void Activate (){
        // The shadow is moved relatively below, so re-activating during a bubble would push it
        // further each time; this guard prevents that.
        if (_playerController.primaryBoost.currentState == BoostState.InBubble) {
            return;
        }

        stateFinishAction = delegate {
            _playerController.animator.enabled = true;
            _playerController.GetBoostAnim ("godMode").gameObject.GetComponent<Alpha> ().StopPingPong ();
            _playerController.GetBoostAnim ("godMode").Play ("player1_godMode");

            _playerController.animator.transform.localScale = new Vector3 (1f, 1f, 1f);
            _playerController.shadow.transform.localPosition = _playerController.DefaultShadowOffset;
            _playerController.shadow.transform.localScale = _playerController.DefaultShadowScale;
            _playerController.animator.StopPlayback ();
            _playerController.Renderer.sortingLayerID = 1;
            _playerController.magnetAbility.Renderer.sortingLayerID = 1;

            AudioManager.instance.PlayRun ();
            LevelStatistics.Instance.BoostFinish ();
        };

        System.Action stateAction = () => _playerController.GetBoostAnim ("godMode").gameObject.GetComponent<Alpha> ().PingPong ();

        // Switched to the run pose before the animator is frozen, so the bubble never shows a jump
        // frame.
        _playerController.animator.SetBool ("isJumping", false);
        _playerController.animator.Play ("player_run");
        _playerController.primaryBoost.SetState (
            BoostState.InBubble, 
            _playerController.primaryBoost.PerformTransition (duration, BoostState.Empty, stateFinishAction, stateAction), 
            stateFinishAction
        );

        abilityRenderer.sprite = renderFirstFrame;
        _playerController.GetBoostAnim ("godMode").gameObject.SetActive (true);
        _playerController.Renderer.sortingLayerID = 7;
        _playerController.magnetAbility.Renderer.sortingLayerID = 7;
        _playerController.animator.transform.localScale = new Vector3 (1.2f, 1.2f, 1f);
        // Example: a shadow at y 0 moves to -0.75 and its x scale grows by 0.4; the finish action
        // resets both to the player's defaults.
        _playerController.shadow.transform.localPosition -= new Vector3 (0f, 0.75f, 0f);
        _playerController.shadow.transform.localScale += new Vector3 (0.4f, 0f, 0f);

        AudioManager.instance.StopRun ();
        _playerController.animator.StartPlayback ();
        // An enabled Animator rewrites the sprite every frame, so it is disabled before noFogFrame
        // is assigned.
        _playerController.animator.enabled = false;
        _playerController.Renderer.sprite = _playerController.noFogFrame;
    }

}
