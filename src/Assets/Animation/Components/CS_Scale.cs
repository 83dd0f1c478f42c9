/*
 * Scales this object's local scale between two serialized vectors along an AnimationCurve,
 * advanced each frame from Update. The public Play, Reverse and PingPong methods reset the shared
 * timer and choose a direction through flags that the listeners read. The single-shot listeners
 * are skipped while ping-pong is active, and in that mode the same flags track the current leg.
 * Each leg ends when the curve value reaches 0.95. Unlike the position and color tweens, PingPong
 * here restarts the cycle even if one is already running.
 */
using UnityEngine;

namespace Garmerel.Components.Animation
{
    public class Scale : MonoBehaviour
    {
        [SerializeField] private Vector3 from;
        [SerializeField] private Vector3 to;

        [SerializeField] private bool autoPlay;
        [SerializeField] private bool reverse;
        [SerializeField] private bool pingPong;

        [SerializeField] private AnimationCurve curve;

        private float timer;
        private bool isPlayForward;
        private bool isPlayReverse;
        private bool isPingPong;
        private bool isPingPongStopped;
        
        /// <summary>
        /// Set in Start, which Unity runs before the first Update, so every listener can write
        /// through it.
        /// </summary>
        private Transform tr;

        private void Start()
        {
            tr = transform;
            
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
                // Sampled before the timer moves, so the first frame uses the curve's value at
                // time 0, and the elapsed seconds act as the curve's time axis.
                float currentTime = curve.Evaluate(timer);
                tr.localScale = Vector3.Lerp(from, to, currentTime);

                timer += Time.deltaTime;

                // The final scale is the blend at the stopping value, not exactly `to` unless the
                // curve gives 1 there. If the curve never reaches 0.95, the tween never ends.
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
                // Swapped endpoints: a curve value of 0 yields `to` and 1 yields `from`.
                tr.localScale = Vector3.Lerp(to, from, currentTime);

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
                if (isPingPongStopped)
                {
                    timer = 0f;
                    isPingPong = false;
                    isPingPongStopped = false;
                    // Stopping always resets the scale to `from`, whichever leg was active.
                    tr.localScale = from;
                }
                else
                {
                    float currentTime = curve.Evaluate(timer);
                    timer += Time.deltaTime;

                    if (isPlayForward)
                    {
                        tr.localScale = Vector3.Lerp(from, to, currentTime);

                        // At the turn the timer restarts and the leg flips, so the return leg
                        // starts from curve time 0 next frame.
                        if (currentTime >= 0.95f)
                        {
                            timer = 0f;
                            isPlayForward = false;
                            isPlayReverse = true;
                        }
                    }
                    else if (isPlayReverse)
                    {
                        tr.localScale = Vector3.Lerp(to, from, currentTime);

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

        public void Play()
        {
            timer = 0f;
            isPlayForward = true;
            isPlayReverse = false;
        }

        public void Reverse()
        {
            timer = 0f;
            isPlayForward = false;
            isPlayReverse = true;
        }

        /// <summary>
        /// Has no guard against a running cycle, so calling it again restarts from the forward leg
        /// at time 0.
        /// </summary>
        public void PingPong()
        {
            timer = 0f;
            isPlayForward = true;
            isPlayReverse = false;
            
            isPingPong = true;
            isPingPongStopped = false;
        }

        public void StopPingPong()
        {
            // Also cancels a single Play or Reverse. The stop flag is acted on only while
            // ping-pong runs; otherwise PingPong clears it.
            isPingPongStopped = true;
            isPlayForward = false;
            isPlayReverse = false;
        }
    }
}
