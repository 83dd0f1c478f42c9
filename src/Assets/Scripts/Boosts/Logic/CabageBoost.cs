/*
 * Cabbage pickup. On player contact it plays its sound and tops up stamina unless primaryBoost is
 * in Special. Its destroy effect flies it toward a point left of the player while it shrinks to
 * half size, then hands over to the base DestroyEffect.
 */
using UnityEngine;

public class Cabage : Boost {

    [SerializeField] private SpriteRenderer sr;
    
    private bool isAnimate;
    private float timer;
    private Vector3 startPosition;
    private Vector3 endPosition;
    private AnimationCurve curve;
    private Vector3 endScale = new Vector3(0.5f, 0.5f, 1);
    private float delta;

    void Awake() {
        // The curve rises from 0 to 1 over 0.5 s of timer, so the flight lasts half a second.
        curve = new AnimationCurve();
        curve.AddKey(new Keyframe(0, 0));
        curve.AddKey(new Keyframe(0.5f, 1));
    }

    protected override void OnTriggerEnter2D(Collider2D collider)
    {
        base.OnTriggerEnter2D(collider);
        if (collider.tag.Equals("Player"))
        {
            AudioManager.instance.PlaySound(AudioClips.Cabage);
            AddStamina();
        }
    }

    private void AddStamina() {
        if (Player.Contollers.character.primaryBoost.currentState == BoostState.Special) {
            return;
        }
        // Stamina counts as full at 1; below that it grows by the level's staminaDelta.
        if (Player.Data.stamina < 1f) {
            Player.Data.stamina += Player.Contollers.level.staminaDelta;
            Player.Contollers.ui.IncreaseStamina();
        }
    }

    protected override void DestroyEffect() {
        // The target sits 2 below the player's collider y in Special mode and 0.5 below otherwise.
        delta = (Player.Contollers.character.primaryBoost.currentState == BoostState.Special) ? -2 : -0.5f;
        timer = 0;
        startPosition = transform.localPosition;
        sr.sortingLayerName = "BoostTop";
        isAnimate = true;
    }

    private void FixedUpdate() {
        if (isAnimate) {
            // Inside FixedUpdate, Time.deltaTime gives the fixed step. endPosition is rebuilt each
            // step, so it follows the player's current height.
            timer += Time.deltaTime;
            float deltaCurve = curve.Evaluate(timer);
            endPosition = new Vector3(-4.5f, Player.Contollers.character.collider2D.transform.position.y + delta, 1);
            transform.localPosition = Vector3.Lerp(startPosition, endPosition, deltaCurve);
            transform.localScale = Vector3.Lerp(Vector3.one, endScale, deltaCurve);
            if (deltaCurve >= 1) {
                base.DestroyEffect();
                timer = 0;
                sr.sortingLayerName = "BoostBack";
                isAnimate = false;
            }
        }
    }

}
