/*
 * Turns the first touch on screen into at most one direction or tap event per touch, raised
 * through the static Swipe event. Began records an anchor point. Moved measures from that anchor,
 * and small moves shift the anchor along. The first move of 10 pixels or more raises Right, Left
 * or Up, then blocks detection until the touch ends. Ended raises Tap only if
 * UserData.instance.jumpOnTap is set and no swipe fired during that touch. The ended flag is the
 * state shared across frames that links these phases.
 */
using UnityEngine;

/// <summary>
/// Usage
/// SwipeGestureRecognizer.Swipe += (SwipeGestureRecognizer.Direction direction) => { };
/// </summary>
namespace Garmerel.Inputs.Mobile {
    public class SwipeGestureRecognizer : MonoBehaviour {
        public enum Direction {
            Tap,
            Up,
            Down,
            Left,
            Right,
            UpLeft,
            UpRight,
            DownLeft,
            DownRight
        }

        /// <summary>
        /// Static, so every recognizer instance raises the same event and subscribers need no
        /// reference to the component.
        /// </summary>
        public static event System.Action<Direction> Swipe;

        private bool isSwiping = false;
        private bool eventSent = false;
        private Vector2 firstPressPos;
        private Vector2 secondPressPos;
        private Vector3 currentSwipe;
        private float delta = 50f;
        /// <summary>
        /// True while no swipe has fired for the current touch; set false after a swipe and back to
        /// true when the touch ends.
        /// </summary>
        private bool ended = true;

        void Update() {
            if (Input.touchCount > 0) {
                // Only the first touch is read; other fingers are ignored.
                Touch touch = Input.GetTouch(0);
                switch (touch.phase) {
                    case TouchPhase.Began:
                        firstPressPos = new Vector2(touch.position.x, touch.position.y);
                        break;
                    case TouchPhase.Moved:
                        // A swipe already fired during this touch, so further movement is ignored
                        // until TouchPhase.Ended resets the flag.
                        if (!ended)
                            break;
                        secondPressPos = new Vector2(touch.position.x, touch.position.y);
                        currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

                        // Moves under 10 pixels re-anchor to the current point, so a slow drag
                        // never adds up to a swipe. Example: from (100,100) to (130,110) the
                        // vector is (30,10), magnitude about 31.6, so the move passes this check
                        // and the code below reads it as Right.
                        if (ended && currentSwipe.magnitude < 10) {
                            firstPressPos = secondPressPos;
                            ended = true;
                            return;
                        }

                        // The larger axis wins, and a tie goes to the vertical branch. A downward
                        // or tap-mode upward move raises nothing here but still sets ended to
                        // false, which ends detection for this touch.
                        if (System.Math.Abs(currentSwipe.x) > System.Math.Abs(currentSwipe.y)) {
                            //Swipe on the X axis
                            if (currentSwipe.x > 0) {
                                Swipe(Direction.Right);
                            } else {
                                Swipe(Direction.Left);
                            }
                        } else {
                            //Swipe on the Y axis
                            if (currentSwipe.y > 0 && !UserData.instance.jumpOnTap) {
                                Swipe(Direction.Up);
                            }
                        }

                        // Update the previous position
                        firstPressPos = secondPressPos;
                        ended = false;
                        break;
                    case TouchPhase.Ended:
                        secondPressPos = new Vector2(touch.position.x, touch.position.y);
                        currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);

                        // Distance is measured from the last anchor, which small moves may have
                        // shifted, and must be under 300 pixels.
                        if (UserData.instance.jumpOnTap && ended && currentSwipe.magnitude < 300f) {
                            Swipe(Direction.Tap);
                        }

                        ended = true;
                        break;
                }
            }
        }
    }
}
