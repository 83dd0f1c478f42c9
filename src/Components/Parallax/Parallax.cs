/*
 * While on screen, moves this object down by the player's vertical speed times 0.0007 on each
 * physics step. It skips this while paused or dead, and puts the object back where it was on
 * entering view once it leaves it.
 */
using UnityEngine;

public class Parallax : MonoBehaviour {

	private Transform tr;
	
	private Vector3 pos;
	
	private bool visible;
	
	private void Start () {
		tr = transform;
	}
	
	
	private void OnBecameVisible () {
		pos = tr.position;
		visible = true;
	}
	
	private void OnBecameInvisible () {
		// Undoes the drift so the next time in view starts from the same place.
		tr.position = pos;
		visible = false;
	}
	
	void FixedUpdate () {
		if (visible)
        {
            if (Player.Contollers.state.currentState == PlayerState.Die)
                return;

            if (!Player.Contollers.level.isPause)
            {
                Vector3 pos = tr.position;
                pos.y -= Player.Contollers.character.verticalSpeed * 0.0007f;
                tr.position = pos;
            }
		}
	}
}
