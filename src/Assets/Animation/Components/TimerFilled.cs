/*
 * Shows this object's Image fill as a number in its child Text, and on timeout dismisses
 * saveWindow before asking WindowsDelegate for the result.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garmerel.Components.Animation
{
    public class TimerFilled : MonoBehaviour
    {
        public SaveWindow saveWindow;

        Image fillImage;
        Text timerText;

        private void Awake()
        {
            fillImage = GetComponent<Image>();
            timerText = transform.FindChild("Text").GetComponent<Text>();
        }

        void FixedUpdate()
        {
            // A fill of 0.46 becomes 4.6, which is shown as 5.
            timerText.text = Mathf.Round(fillImage.fillAmount * 10).ToString();
        }

        public void DismissOnTimer()
        {
            saveWindow.Dismiss();
            WindowsDelegate.instance.ShowResult();
            Debug.Log("DismissOnTimer");

        }

    }
}
