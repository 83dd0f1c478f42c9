/*
 * Jitters the object's local position around the spot it had at Awake. It moves to a random offset
 * within force units only on every frameDivider-th frame counted while shaking. A strength value
 * drains from 1 with elapsed time. Once it is spent, the position is restored, the component
 * disables itself and OnEnd fires.
 */
using UnityEngine;

namespace Garmerel.Components.Animation
{
    public class Shake : MonoBehaviour
    {
        public delegate void EndAction();
        public event EndAction OnEnd;

        public float duration = 2.0f;
        /// <summary>
        /// Used as an int modulus, so zero would throw a DivideByZeroException.
        /// </summary>
        public int frameDivider = 20;
        public float force;

        private bool isShake;

        private float value = 1.0f;
        /// <summary>
        /// Captured once in Awake; every offset and the final reset are relative to it.
        /// </summary>
        private Vector3 startPosition;

        private int passedFrames;
        private bool isPause;

        private void Awake()
        {
            startPosition = transform.localPosition;
        }

        private void Update()
        {
            ShakeListiner();
        }

        private void ShakeListiner()
        {
            // Paused frames are not counted, so the sampling rhythm resumes where it stopped.
            if (isPause) return;

            if (isShake)
            {
                if (passedFrames % frameDivider == 0)
                {
                    if (value > 0f)
                    {
                        transform.localPosition = startPosition;
                        transform.localPosition += Random.insideUnitSphere * force;

                        // Example: a duration of 2 gives a divisor of 0.02, so a 0.016 s frame
                        // removes 0.8. Only the sampled frame's delta is subtracted; frames
                        // skipped between samples drain nothing.
                        value -= Time.deltaTime / (duration / 100f);
                    }
                    else
                    {
                        transform.localPosition = startPosition;
                        isShake = false;
                        // Disabling stops Update until Execute enables the component again.
                        enabled = false;

                        if (OnEnd != null)
                        {
                            OnEnd();
                        }
                    }
                }

                passedFrames++;
            }
        }

        public void Execute()
        {
            // passedFrames is not reset, so the first move of a new shake waits for the counter's
            // next multiple of frameDivider.
            value = 1.0f;
            isShake = true;
            enabled = true;
        }

        public void Pause()
        {
            isPause = true;
        }

        public void Resume()
        {
            isPause = false;
        }
    }
}
