/*
 * Moves a bot one cell left or right, or two when forced, by interpolating a fixed horizSpeed of
 * progress on each CheckLerping call. It ignores jumps. MoveHorizontal also works out how far the
 * bot sits short of the height above the character set through SetDeltaDistance. CheckLerping then
 * closes that gap a little on each step while moving sideways.
 */
using UnityEngine;

public class TransportBotMovement : IMovable {
	private float horizSpeed;
	private Transform charTransform;
	private Rigidbody2D charRigidbody;

	private bool isLerping;
	private Vector3 prevTargetPos;
	private Vector3 currentPlayerPos;
	private Vector3 targetPlayerPos;
	private float targetAngle;
	private float lerpComplete = 0.0f;
	private float deltaDistance = 0;
	private float currentFault = 0;

	public TransportBotMovement(Rigidbody2D rigid2D, float horizontalSpeed) {
		charRigidbody = rigid2D;
		charTransform = rigid2D.transform;
		horizSpeed = horizontalSpeed;
	}

	public void MoveLeft(float angle = -45.0f, bool force = false, bool multiListener = false) {
		// No move at or beyond an edge cell.
		if (charRigidbody.position.x <= Player.Contollers.level.leftCell) return;


		if (charRigidbody.position.x > -Player.Contollers.level.cellWidth) {
			var target = new Vector3(charRigidbody.position.x - Player.Contollers.level.cellWidth,
									 charRigidbody.position.y,
									 0.0f);

			prevTargetPos = charRigidbody.position;

			// A forced move covers two cells.
			if (force) target -= new Vector3 (Player.Contollers.level.cellWidth, 0.0f);

			MoveHorizontal(target, angle, 100.0f);
		}
	}

	public void MoveRight(float angle = 45.0f, bool force = false, bool multiListener = false) {
		if (charRigidbody.position.x >= Player.Contollers.level.rightCell) return;


		if (charRigidbody.position.x < Player.Contollers.level.cellWidth) {
			var target = new Vector3(charRigidbody.position.x + Player.Contollers.level.cellWidth,
									 charRigidbody.position.y,
									 0.0f);

			prevTargetPos = charRigidbody.position;

			if (force) target += new Vector3(Player.Contollers.level.cellWidth, 0.0f);
			
			MoveHorizontal(target, angle, 100.0f);
		}
	}

	/// <summary>
	/// Jump requests are ignored for this mover.
	/// </summary>
	public void Jump(bool force = false, bool multiListener = false) {
		return;
	}

	public void MoveHorizontal(Vector3 targetPos, float angle = 0.0f, float speedFactor = 100.0f) {
		if (!isLerping) {
			// The gap is the bot's y minus the character's y. With deltaDistance 2 and a gap of
			// 1.5, currentFault is 0.5; a gap at or above 2 gives 0.
			float delta = charRigidbody.position.y - Player.Contollers.character.transform.position.y;
			if (deltaDistance > delta) {
				currentFault = deltaDistance - delta;
			} else {
				currentFault = 0;
			}
			currentPlayerPos = charRigidbody.position;
			targetPlayerPos = targetPos;
			targetAngle = angle;
			StartLerping();
		}
	}

	public void SetDeltaDistance(float value) {
		deltaDistance = value;
	}
	
	private void StartLerping() {
		isLerping = true;
	}
	
	public void CheckLerping() {
		if (isLerping) {
			// With horizSpeed 0.1, a move finishes after 10 calls.
			lerpComplete += horizSpeed;
			// Both ends use the current y, and the lift term times t always equals currentFault *
			// horizSpeed. So each call raises y by that amount: fault 0.5 and speed 0.1 give 0.05
			// per call, about 0.5 in total.
			charTransform.position = Vector3.Lerp(new Vector3(currentPlayerPos.x, charRigidbody.position.y, 0.0f),
										          new Vector3(targetPlayerPos.x, charRigidbody.position.y + currentFault * horizSpeed / lerpComplete, 0.0f),
										          lerpComplete);

			charRigidbody.MoveRotation(targetAngle);

			if (lerpComplete >= 0.9f && targetAngle != 0.0f) charRigidbody.MoveRotation(0.0f);

			// Ends without notifying the character.
			if (lerpComplete >= 1.0f) {
				lerpComplete = 0.0f;
				isLerping = false;
			}
		}
	}
}
