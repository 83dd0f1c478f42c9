/*
 * Moves a bot one lane of cellWidth left or right by interpolating its x over repeated
 * CheckLerping calls, tilting the rigidbody to the given angle and back to 0 near the end.
 * MoveLeft and MoveRight pick the target, MoveHorizontal starts the interpolation only when none
 * is running, and CheckLerping must be called regularly to advance it. A forced move cancels the
 * current one and heads back to prevTargetPos, the position before the last unforced move.
 */
using UnityEngine;

public class BotMovement : IMovable
{
    /// <summary>
    /// The fraction of the move added per CheckLerping call, not scaled by time; 0.25 finishes in
    /// four calls.
    /// </summary>
    private float horizSpeed;
    private Transform charTransform;
    private Rigidbody2D charRigidbody;
    private bool isLerping;

    private Vector3 prevTargetPos;
    private Vector3 currentPlayerPos;
    private Vector3 targetPlayerPos;
    private float targetAngle;
    private float lerpComplete;

    public BotMovement(Rigidbody2D rigid2D, float horizontalSpeed) {
        charRigidbody = rigid2D;
        charTransform = rigid2D.transform;
        horizSpeed = horizontalSpeed;
    }

    public void MoveLeft(float angle = -45.0f, bool force = false, bool multiListener = false) {
        if (charRigidbody.position.x <= Player.Contollers.level.leftCell) {
            return;
        }
        // Example with cellWidth 2: from x 2 the target is 0, from 0 it is -2, and from -2 no move
        // starts.
        if (charRigidbody.position.x > -Player.Contollers.level.cellWidth) {
            Vector3 target = new Vector3(charRigidbody.position.x - Player.Contollers.level.cellWidth, charRigidbody.position.y, 0);
            // prevTargetPos is left unchanged on forced moves, so repeated forced moves keep
            // returning to the same spot.
            if (force) {
                isLerping = false;
                target = prevTargetPos;
            } else {
                prevTargetPos = charRigidbody.position;
            }
            MoveHorizontal(target, angle);
        }
    }

    public void MoveRight(float angle = 45.0f, bool force = false, bool multiListener = false) {
        if (charRigidbody.position.x >= Player.Contollers.level.rightCell) {
            return;
        }

        if (charRigidbody.position.x < Player.Contollers.level.cellWidth) {
            Vector3 target = new Vector3(charRigidbody.position.x + Player.Contollers.level.cellWidth, charRigidbody.position.y, 0);
            if (force) {
                isLerping = false;
                target = prevTargetPos;
            } else {
                prevTargetPos = charRigidbody.position;
            }
            MoveHorizontal(target, angle);
        }
    }

    public void Jump(bool force = false, bool multiListener = false) {
    }

    public void MoveHorizontal(Vector3 targetPos, float angle = 0f, float speedFactor = 100f) {
        // Requests that arrive mid-move are dropped, not queued.
        if (!isLerping) {
            lerpComplete = 0;
            currentPlayerPos = charRigidbody.position;
            targetPlayerPos = targetPos;
            targetAngle = angle;
            StartLerping();
        }
    }

    private void StartLerping() {
        isLerping = true;
    }

    public void CheckLerping() {
        if (isLerping) {
            lerpComplete += horizSpeed;
            // Only x is interpolated. y is taken from the rigidbody on each call, and Vector3.Lerp
            // clamps the fraction at 1.
            charTransform.position = Vector3.Lerp(new Vector3(currentPlayerPos.x, charRigidbody.position.y, 0), new Vector3(targetPlayerPos.x, charRigidbody.position.y, 0), lerpComplete);
            charRigidbody.MoveRotation(targetAngle);
            if (lerpComplete >= 0.9f && targetAngle != 0) {
                charRigidbody.MoveRotation(0);
            }
            if (lerpComplete >= 1.0f) {
                lerpComplete = 0;
                isLerping = false;
            }
        }
    }
}
