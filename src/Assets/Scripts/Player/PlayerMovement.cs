/*
 * Moves the player between the left, middle and right cells and makes it jump by setting a target
 * and advancing an interpolation on each CheckLerping call. MoveLeft, MoveRight and Jump work out
 * a target and pass it to MoveHorizontal, which only accepts it when no interpolation is running,
 * so callers that want to replace a move clear isLerping first. targetPlayerPos holds the current
 * or last target, prevTargetPos the start point a forced call returns to, and hasMoveInJump blocks
 * extra side moves during a jump until the move ends.
 */
using UnityEngine;

public class PlayerMovement : IMovable {	
	private Transform charTransform;
	private Rigidbody2D charRigidbody;

	private bool isLerping;

	private Vector3 prevTargetPos;
	private Vector3 currentPlayerPos;
	private Vector3 targetPlayerPos;
	private float targetAngle;
	private float lerpComplete = 0.0f;
	private float speedFactor = 100.0f;
	private bool hasMoveInJump = false;

	private Vector3 jumpDeltaScale = new Vector3(0.015f, 0.015f, 0.015f);
	private Vector3 shadowOffset = new Vector3(0.0f, 0.025f, 0.0f);

	public PlayerMovement(Rigidbody2D rigid2D) {
		charRigidbody = rigid2D;
		charTransform = rigid2D.transform;
	}
	
	public void MoveLeft(float angle, bool force = false, bool multiListener = false) {
		// After a multiListener side move during a jump, further side moves are ignored until
		// CheckLerping finishes the move; forced calls still pass.
		if (hasMoveInJump && !force) return;


		// Pressing the current direction again drops the running move, so the plain one-cell step
		// below replaces it.
		if (Player.Contollers.character.movementState == MovementState.Left) {
			multiListener = false;
			lerpComplete = 0.0f;
			isLerping = false;
		}

		if (Player.Contollers.state.currentState != PlayerState.Jump) {
			Player.Contollers.character.SetMovementState(MovementState.Left);
		}

		
		if (charRigidbody.position.x > -Player.Contollers.level.cellWidth) {
			// Steps one cell left of the last target, clamped to leftCell: with cellWidth 1.5 and
			// leftCell -1.5, a last target x of 0 gives -1.5, and -1.5 gives max(-3, -1.5) = -1.5.
			var target = new Vector3(Mathf.Max(targetPlayerPos.x - Player.Contollers.level.cellWidth, Player.Contollers.level.leftCell),
									 charRigidbody.position.y + Player.Contollers.level.cellHeight,
									 0.0f);

			// Chooses by current position after truncating to int, so x 0.8 and a middleCell of 0
			// compare as equal (0 and 0).
			if (multiListener) {
				if ((int)charRigidbody.position.x <= (int)Player.Contollers.level.rightCell && (int)charRigidbody.position.x > (int)Player.Contollers.level.middleCell) {
					target = new Vector3(Player.Contollers.level.middleCell,
										 charRigidbody.position.y + Player.Contollers.level.cellHeight,
										 0.0f);
				} else if ((int)charRigidbody.position.x > (int)Player.Contollers.level.leftCell && (int)charRigidbody.position.x <= (int)Player.Contollers.level.middleCell) {
					target = new Vector3(Player.Contollers.level.leftCell,
										 charRigidbody.position.y + Player.Contollers.level.cellHeight,
										 0.0f);
				}
				if (Player.Contollers.state.currentState == PlayerState.Jump) hasMoveInJump = true;
				lerpComplete = 0.0f;
				isLerping = false;
			}

			// Sends the player back to the stored start x, half a cell higher. prevTargetPos is
			// not overwritten, so repeated forced calls keep the same return point.
			if (force) {
				isLerping = false;
				target = new Vector3(prevTargetPos.x,
									 	charRigidbody.transform.position.y + Player.Contollers.level.cellHeight / 2.0f,
									 	charRigidbody.transform.position.z);
			} else {
				prevTargetPos = charRigidbody.position;
			}

			// Progress per step is verticalSpeed / 130, so a larger factor makes the move slower.
			MoveHorizontal(target, angle, 130.0f);
		}
	}

	public void MoveRight(float angle, bool force = false, bool multiListener = false) {
		if (hasMoveInJump && !force) return;


		if (Player.Contollers.character.movementState == MovementState.Right) {
			multiListener = false;
			lerpComplete = 0.0f;
			isLerping = false;
		}

		if (Player.Contollers.state.currentState != PlayerState.Jump) {
			Player.Contollers.character.SetMovementState(MovementState.Right);
		}

		
		if (charRigidbody.position.x < Player.Contollers.level.cellWidth) {
			// Mirrors MoveLeft: one cell right of the last target, clamped to rightCell.
			var target = new Vector3(Mathf.Min(targetPlayerPos.x + Player.Contollers.level.cellWidth, Player.Contollers.level.rightCell),
									 charRigidbody.position.y + Player.Contollers.level.cellHeight,
									 0.0f);

			if (multiListener) {
				if ((int)charRigidbody.position.x >= (int)Player.Contollers.level.leftCell && (int)charRigidbody.position.x < (int)Player.Contollers.level.middleCell) {
					target = new Vector3(Player.Contollers.level.middleCell,
										 charRigidbody.position.y + Player.Contollers.level.cellHeight,
										 0.0f);
				} else if ((int)charRigidbody.position.x < (int)Player.Contollers.level.rightCell && (int)charRigidbody.position.x >= (int)Player.Contollers.level.middleCell) {
					target = new Vector3(Player.Contollers.level.rightCell,
										 charRigidbody.position.y + Player.Contollers.level.cellHeight,
										 0.0f);
				}
				if (Player.Contollers.state.currentState == PlayerState.Jump) hasMoveInJump = true;
				lerpComplete = 0.0f;
				isLerping = false;
			}

			if (force) {
				isLerping = false;
				target = new Vector3(prevTargetPos.x,
									 charRigidbody.transform.position.y + Player.Contollers.level.cellHeight / 2.0f,
									 charRigidbody.transform.position.z);
			} else {
				prevTargetPos = charRigidbody.position;
			}

			MoveHorizontal(target, angle, 130.0f);
		}
	}

	public void Jump(bool force = false, bool multiListener = false) {
		// The state and animation change even when a move is already running, in which case
		// MoveHorizontal ignores the jump target.
		Player.Contollers.state.SetState(PlayerState.Jump);
		Player.Contollers.character.animator.SetBool("isJumping", true);
		AudioManager.instance.StopRun();
		if (Player.Contollers.character.additionalBoost.currentState == BoostState.WithMagnet)
			Player.Contollers.character.GetBoostAnim("magnet").SetBool("isJumping", true);

		var target = new Vector3(targetPlayerPos.x,
								 charRigidbody.position.y + Player.Contollers.level.cellHeight * 1.9f,
								 0.0f);

		if (multiListener) {
			target = new Vector3(targetPlayerPos.x,
								 		charRigidbody.position.y + Player.Contollers.level.cellHeight * 1.9f,
								 		0.0f);
			// Resetting progress lets the jump target replace a running move.
			lerpComplete = 0.0f;
			isLerping = false;
		}

		if (force) {
			isLerping = false;
			target = prevTargetPos;
		} else {
			prevTargetPos = charRigidbody.position;
		}

		// A factor of 250 makes the jump slower than a side move at 130.
		MoveHorizontal(target, 0.0f, 250.0f);
	}

	//Starts horizontal movement with heroically lerp moving from point A to point B.
	public void MoveHorizontal(Vector3 targetPos, float angle = 0.0f, float speedFactor = 100.0f) {
		if (!isLerping) {
			// The start point is the rigidbody's present position, not the previous target.
			currentPlayerPos = charRigidbody.position;
			targetPlayerPos = targetPos;
			targetAngle = angle;
			this.speedFactor = speedFactor;
			StartLerping();
		}
	}
	
	//Starts heroic lerp moving on level.
	private void StartLerping() {
		isLerping = true;
	}
	
	//Checks the current finish status of object lerp moving on level.
	public void CheckLerping() {
		if (isLerping) {
			if (Player.Contollers.state.currentState == PlayerState.Jump) {
				// Scale grows by 0.015 and the shadow drops by 0.025 on each step before halfway,
				// and both reverse afterwards.
				if (lerpComplete < 0.5f) {
					charRigidbody.transform.localScale += jumpDeltaScale;
					Player.Contollers.character.shadow.transform.localPosition -= shadowOffset;
				} else {
					charRigidbody.transform.localScale -= jumpDeltaScale;
					Player.Contollers.character.shadow.transform.localPosition += shadowOffset;
				}
			}

			// With verticalSpeed 5 and speedFactor 250, each call adds 0.02, so a move takes about
			// 50 calls; Vector3.Lerp clamps t at 1, so overshoot stops at the target.
			lerpComplete += Player.Contollers.character.verticalSpeed / speedFactor;
			charTransform.position = Vector3.Lerp(new Vector3(currentPlayerPos.x, currentPlayerPos.y, 0.0f),
										          new Vector3(targetPlayerPos.x, targetPlayerPos.y, 0.0f),
										          lerpComplete);

			charRigidbody.MoveRotation(targetAngle);

			// The tilt is dropped for the last tenth of the move.
			if (lerpComplete >= 0.9f && targetAngle != 0.0f) charRigidbody.MoveRotation(0.0f);

			// Finishing also releases the mid-jump side-move lock and notifies the character.
			if (lerpComplete >= 1.0f) {
				lerpComplete = 0.0f;
				isLerping = false;
				hasMoveInJump = false;
				Player.Contollers.character.PerformOnMovement();
			}
		}
	}
}
