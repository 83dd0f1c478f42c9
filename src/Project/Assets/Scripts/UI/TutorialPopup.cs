/*
 * Popup with a text bubble that plays a left- or right-side show animation.
 */
using UnityEngine;
using Garmerel.UI;
using UnityEngine.UI;

public class TutorialPopup : Popup {
	[SerializeField]
	private Text textInBubble;

	/// <summary>
	/// The default false selects the left-side animator state.
	/// </summary>
	public void PlayOnSide(bool isRight = false) {
		if(isRight) {
			GetComponent<Animator>().Play("ShowRightWithoutHide");
		} else {
			GetComponent<Animator>().Play("ShowLeftWithoutHide");
		}
	}

	public void SetText(string text) {
		textInBubble.text = text;
	}
}
