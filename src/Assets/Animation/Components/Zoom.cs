/*
 * Runs a 3-2-1 countdown by scaling the label along animCurve each frame while isZoom is set. The
 * label changes once each time the curve value drops below 0.55, and canChangeText blocks further
 * changes until the value rises above 0.95 again. After the 1, the next dip shows the localized
 * goText, stops zooming, disables the component and raises OnEnd. Pause and Resume freeze and
 * continue the sampling, and Reset and Execute restart it from time zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Garmerel.Components.Animation
{
    public class Zoom : MonoBehaviour
    {
        private const int digitFontSize = 180;
        private const int textFontSize = 75;

        public delegate void EndAction();

        public event EndAction OnEnd;

        [SerializeField]
        private AnimationCurve animCurve;

        [SerializeField]
        private Text label;

        public bool isZoom;

        private float timer;

        private bool isPause;

        private int countdown = 3;

        private bool canChangeText = true;

        private string goText = String.Empty;

        void Awake()
        {
            goText = LocaleManager.instance.GetItem("GateStage");
        }

        void OnEnable()
        {
            label.fontSize = digitFontSize;
        }
        void Update()
        {
            ZoomListiner();
        }
        void ZoomListiner()
        {
            if(isPause)
            {
                return;
            }

            if (isZoom)
            {
                float val = animCurve.Evaluate(timer);

                // With countdown at 3, the first dip shows 2, the second shows 1 and the third
                // shows goText.
                if (val < 0.55 && canChangeText)
                {
                    if(countdown == 1)
                    { 
                        // Texts longer than three characters use size 75 instead of the digit size
                        // 180 set in OnEnable.
                        if(goText.Length > 3)
                        {
                            label.fontSize = textFontSize;
                        }
                        label.text = goText;
                        canChangeText = false;
                        isZoom = false;
                        enabled = false;
                        if (OnEnd != null)
                            OnEnd();
                    }
                    else
                    { 
                        countdown--;
                        label.text = countdown.ToString();
                        canChangeText = false;
                    }
                }
                if (val > 0.95)
                {
                    canChangeText = true;
                }
                // timer only advances while zooming and not paused, so the curve is sampled at the
                // elapsed zoom time.
                timer += Time.deltaTime;
                label.gameObject.transform.localScale = new Vector3(val, val, val);
            }
        }

        public void Execute()
        {
            timer = 0;
            isZoom = true;
        }

        public void Pause()
        {
            isPause = true;
        }

        public void Resume()
        {
            isPause = false;
        }

        public void Reset()
        {
            countdown = 3;
            label.text = countdown.ToString();
            Execute();
        }
    }
}
