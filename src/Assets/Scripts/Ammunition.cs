/*
 * An Obstacle that spawns with its collider off and drawn on the "Player" sorting layer, then
 * after 0.5 seconds turns the collider on and moves to the "Obstacle" layer. A player touching it
 * crashes unless jumping. The object is also removed when the primary boost is Special, or when it
 * is InBubble, which cancels the boost.
 */
using System.Collections;
using UnityEngine;

public class Ammunition : Obstacle {
	private BoxCollider2D boxCollider;
	private SpriteRenderer spriteRenderer;

	protected override void OnEnableAction() {
		boxCollider.enabled = false;
		spriteRenderer.sortingLayerName = "Player";
	}

	protected override void InitProperties() {
		base.InitProperties();
		boxCollider = this.GetComponent<BoxCollider2D>();
		spriteRenderer = this.GetComponent<SpriteRenderer>();

		// The delay runs from initialisation, so the object can't be hit during its first half
		// second.
		StartCoroutine(ActivateCollider(0.5f));
	}

	protected override void OnTriggerEnter2D(Collider2D collider) {
		if (collider.tag == "Player") {
			// These checks are independent: a player who is not jumping crashes and, with a
			// Special boost, the object is also destroyed on the same contact.
			if (Player.Contollers.state.currentState != PlayerState.Jump) OnCrash(true);
			if (Player.Contollers.character.primaryBoost.currentState == BoostState.Special) DestroyEffect(true, true);
			if (Player.Contollers.character.primaryBoost.currentState == BoostState.InBubble) {
				Player.Contollers.character.CancelCurrentBoost();
				DestroyEffect(true, true);
			}
		}
	}

	private IEnumerator ActivateCollider(float after) {
		yield return new WaitForSeconds(after);
		boxCollider.enabled = true;
		spriteRenderer.sortingLayerName = "Obstacle";
	}
}
