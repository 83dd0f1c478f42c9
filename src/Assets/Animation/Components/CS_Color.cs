/*
 * Tweens an Image's RGB color between two serialized colors along an AnimationCurve, stepped once
 * per frame by Update. Play, Reverse and PingPong copy the endpoints into Vector3 fields, reset
 * the shared timer and set the direction flags. The three listeners then read those flags, so at
 * most one of them writes the color in a given frame. The plain listeners stand aside whenever
 * isPingPong is set, and during ping-pong the same direction flags mark the current leg. A leg
 * ends on the frame the curve value first reaches 0.95.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garmerel.Components.Animation
{
    public class Color : MonoBehaviour
    {
        [SerializeField] private Image image;

        /// <summary>
        /// Public, but Play, Reverse and PingPong read these only when they are called. The stop
        /// reset in PingPongListener reads from directly, alpha included.
        /// </summary>
        [SerializeField] public UnityEngine.Color from;
        [SerializeField] public UnityEngine.Color to;

        [SerializeField] private bool autoPlay;
        [SerializeField] private bool reverse;
        [SerializeField] private bool pingPong;

        /// <summary>
        /// Sampled with the seconds elapsed since the last start, so its time axis is in seconds
        /// and its value is the blend factor from the start color toward the end color.
        /// </summary>
        [SerializeField] private AnimationCurve curve;

        private float timer;
        private bool isPlayForward;
        private bool isPlayReverse;
        private bool isPingPong;
        private bool isPingPongStopped;

        /// <summary>
        /// RGB copies of from and to, taken when a tween starts; the alpha channel is dropped here.
        /// </summary>
        private Vector3 fromVec;
        private Vector3 toVec;

        private void Start()
        {
            // With autoPlay set, pingPong takes precedence over reverse, and reverse takes
            // precedence over a forward play.
            if (autoPlay)
            {
                if (pingPong)
                {
                    PingPong();
                }
                else if (reverse)
                {
                    Reverse();
                }
                else
                {
                    Play();
                }
            }
        }

        private void Update()
        {
            PlayListener();
            ReverseListener();
            PingPongListener();
        }

        private void PlayListener()
        {
            if (isPlayForward && !isPingPong)
            {
                // The curve is sampled before the timer advances, so the first frame writes the
                // value at time 0. For example, a linear 0-to-1 curve over one second at 60 fps
                // passes 0.95 after about 57 frames.
                float currentTime = curve.Evaluate(timer);
                Vector3 color = Vector3.Lerp(fromVec, toVec, currentTime);
                
                if (image != null)
                {
                    // The three-argument Color constructor sets alpha to 1, so the image is
                    // written opaque whatever alpha from and to hold.
                    image.color = new UnityEngine.Color(color.x, color.y, color.z);
                }

                timer += Time.deltaTime;

                // The finishing frame writes the blend at the curve value reached there, which
                // equals the end color only if that value is 1. If the curve never reaches 0.95,
                // the flag stays set and the tween keeps running.
                if (currentTime >= 0.95f)
                {
                    timer = 0f;
                    isPlayForward = false;
                }
            }
        }

        private void ReverseListener()
        {
            if (isPlayReverse && !isPingPong)
            {
                float currentTime = curve.Evaluate(timer);
                // Endpoints are swapped relative to PlayListener, so a curve value of 0 gives the
                // end color and 1 gives the start color.
                Vector3 color = Vector3.Lerp(toVec, fromVec, currentTime);
                
                if (image != null)
                {
                    image.color = new UnityEngine.Color(color.x, color.y, color.z);
                }

                timer += Time.deltaTime;

                if (currentTime >= 0.95f)
                {
                    timer = 0f;
                    isPlayReverse = false;
                }
            }
        }

        private void PingPongListener()
        {
            if (isPingPong)
            {
                // A stop request from StopPingPong is handled here on the next frame: it snaps the
                // image back to from and clears all ping-pong state.
                if (isPingPongStopped)
                {
                    timer = 0f;
                    isPingPong = false;
                    isPingPongStopped = false;
                        
                    if (image != null)
                    {
                        image.color = from;
                    }
                }
                else
                {
                    float currentTime = curve.Evaluate(timer);
                    // The timer advances before the leg check, but the value used this frame was
                    // sampled at the pre-advance time.
                    timer += Time.deltaTime;

                    if (isPlayForward)
                    {                        
                        Vector3 color = Vector3.Lerp(fromVec, toVec, currentTime);
                        
                        if (image != null)
                        {
                            image.color = new UnityEngine.Color(color.x, color.y, color.z);
                        }

                        // At the turn the timer restarts and the leg flips, so the next frame
                        // begins the return leg at curve time 0.
                        if (currentTime >= 0.95f)
                        {
                            timer = 0f;
                            isPlayForward = false;
                            isPlayReverse = true;
                        }
                    }
                    else if (isPlayReverse)
                    {           
                        Vector3 color = Vector3.Lerp(toVec, fromVec, currentTime);

                        if (image != null)
                        {
                            image.color = new UnityEngine.Color(color.x, color.y, color.z);
                        }

                        if (currentTime >= 0.95f)
                        {
                            timer = 0f;
                            isPlayForward = true;
                            isPlayReverse = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restarts from time 0 even while a tween is running. If ping-pong is active, this only
        /// resets its leg to forward, because PlayListener is skipped.
        /// </summary>
        public void Play()
        {
            fromVec = new Vector3(from.r, from.g, from.b);
            toVec = new Vector3(to.r, to.g, to.b);
            timer = 0f;
            isPlayForward = true;
            isPlayReverse = false;
        }

        public void Reverse()
        {
            fromVec = new Vector3(from.r, from.g, from.b);
            toVec = new Vector3(to.r, to.g, to.b);
            timer = 0f;
            isPlayForward = false;
            isPlayReverse = true;
        }

        public void PingPong()
        {
            // A second call while ping-pong runs is ignored, so the current leg and timer carry
            // on.
            if (isPingPong) return;
            
            fromVec = new Vector3(from.r, from.g, from.b);
            toVec = new Vector3(to.r, to.g, to.b);
            timer = 0f;
            isPlayForward = true;
            isPlayReverse = false;
            
            isPingPong = true;
            isPingPongStopped = false;
        }

        /// <summary>
        /// Clearing both direction flags also halts a single Play or Reverse. The stop flag is
        /// consumed only while isPingPong is set; otherwise it stays set until the next PingPong
        /// call clears it.
        /// </summary>
        public void StopPingPong()
        {
            isPingPongStopped = true;
            isPlayForward = false;
            isPlayReverse = false;
        }
    }
}
