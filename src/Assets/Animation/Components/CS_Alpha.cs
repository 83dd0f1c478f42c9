/*
 * Drives the opacity of an optional CanvasGroup and an optional SpriteRenderer from one
 * AnimationCurve, sampled against a shared timer every frame. The public methods only set flags
 * and reset the timer. Update then runs the fade-in, fade-out and ping-pong steps in that order,
 * and each active step writes the same alpha to whichever targets are assigned.
 */
using System;
using UnityEngine;

namespace Garmerel.Components.Animation
{
    public class Alpha : MonoBehaviour
    { 
        public enum AnimationType
        {
            FadeIn,
            FadeOut
        };

        /// <summary>
        /// Sampled from time zero. Fade out uses the value directly and fade in uses one minus it,
        /// so a curve running from 1 down to 0 serves both directions.
        /// </summary>
        [SerializeField] AnimationCurve fadeOutCurve;
        [SerializeField] CanvasGroup canvasGroup;
        [SerializeField] SpriteRenderer spriteRenderer;
        [SerializeField] AnimationType onPingPongEnd;
        
        /// <summary>
        /// Seconds since the current animation started, shared by all three modes; each public
        /// trigger resets it to zero.
        /// </summary>
        private float timer;
        private bool isFadeOut;
        private bool isFadeIn;
        private bool isPingPong;
        private bool isPingPongStopped;

        private float alpha;

        private void Update()
        {
            FadeInListener();
            FadeOutListener();
            PingPongListener();
        }

        private void FadeInListener()
        {
            if (isFadeIn)
            {
                // Example: if the curve gives 0.25 at timer 0.5, alpha is 0.75. The fade ends only
                // once the curve reaches 0 or below, which makes alpha reach 1.
                alpha = 1f - fadeOutCurve.Evaluate(timer);
                
                if (canvasGroup != null)
                {
                    canvasGroup.alpha = alpha;
                }

                if (spriteRenderer != null)
                {
                    // Only alpha is replaced; the sprite's existing RGB is kept.
                    spriteRenderer.color = new UnityEngine.Color(
                        spriteRenderer.color.r,
                        spriteRenderer.color.g,
                        spriteRenderer.color.b,
                        alpha);
                }

                // The timer advances after sampling, so the first frame of a fade shows the
                // curve's value at time zero.
                timer += Time.deltaTime;

                if (alpha >= 1f)
                {
                    timer = 0f;
                    isFadeIn = false;
                }
            }
        }

        private void FadeOutListener()
        {
            if (isFadeOut)
            {
                alpha = fadeOutCurve.Evaluate(timer);

                if (canvasGroup != null)
                {
                    canvasGroup.alpha = alpha;
                }

                if (spriteRenderer != null)
                {
                    spriteRenderer.color = new UnityEngine.Color(
                        spriteRenderer.color.r,
                        spriteRenderer.color.g,
                        spriteRenderer.color.b,
                        alpha);
                }

                timer += Time.deltaTime;

                // A curve that never drops to zero keeps this fade running every frame.
                if (alpha <= 0f)
                {
                    timer = 0f;
                    isFadeOut = false;
                }
            }
        }

        private void PingPongListener()
        {
            if (isPingPong)
            {
                // A stop request takes effect on the next Update. It ends the loop and leaves the
                // targets at the curve's value at time zero.
                if (isPingPongStopped)
                {
                    timer = 0f;
                    isPingPong = false;
                    isPingPongStopped = false;
                    alpha = fadeOutCurve.Evaluate(timer);
                    
                    if (canvasGroup != null)
                    {
                        canvasGroup.alpha = alpha;
                    }

                    if (spriteRenderer != null)
                    {
                        spriteRenderer.color = new UnityEngine.Color(
                            spriteRenderer.color.r,
                            spriteRenderer.color.g,
                            spriteRenderer.color.b,
                            alpha);
                    }
                }
                else
                {
                    alpha = fadeOutCurve.Evaluate(timer);

                    if (canvasGroup != null)
                    {
                        canvasGroup.alpha = alpha;
                    }

                    if (spriteRenderer != null)
                    {
                        spriteRenderer.color = new UnityEngine.Color(
                            spriteRenderer.color.r,
                            spriteRenderer.color.g,
                            spriteRenderer.color.b,
                            alpha);
                    }
                    
                    timer += Time.deltaTime;

                    // Restarting the timer when alpha reaches zero replays the curve from its
                    // start, which makes the fade-out loop.
                    if (alpha <= 0f)
                    {
                        timer = 0f;
                    }
                } 
            }
        }

        public void FadeIn(Action action = null)
        {
            timer = 0f;
            isFadeOut = false;
            isFadeIn = true;
        }

        public void FadeOut(Action action = null)
        {
            timer = 0f;
            isFadeIn = false;
            isFadeOut = true;
        }

        /// <summary>
        /// Clears both single fades so that they stop writing alpha while the loop runs.
        /// </summary>
        public void PingPong()
        {
            timer = 0f;
            isFadeIn = false;
            isFadeOut = false;
            isPingPong = true;
            isPingPongStopped = false;
        }

        /// <summary>
        /// Only flags the stop; PingPongListener does the reset on its next run.
        /// </summary>
        public void StopPingPong()
        {
            isPingPongStopped = true;
        }
    }
}
