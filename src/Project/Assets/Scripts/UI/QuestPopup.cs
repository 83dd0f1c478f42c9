/*
 * Popup that plays a sound on start and pins itself at a fixed anchored position.
 */
using UnityEngine;
using Garmerel.UI;
using UnityEngine.UI;

public class QuestPopup : Popup {
	[SerializeField]
	private Image questImg;

	private void Start() {
		AudioManager.instance.PlaySound(AudioClips.RamBubble);
		GetComponent<RectTransform>().anchoredPosition = new Vector2(-150, 240);
	}
}
