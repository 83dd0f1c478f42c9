/*
 * Makes the sibling Button's clicks play the chosen clip through AudioManager; with no Button,
 * nothing happens.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour
{
	[SerializeField]
	AudioClips tag = AudioClips.ButtonClick;

	void Awake()
	{
		Button button = GetComponent<Button>();

		if(button != null)
		{
			button.onClick.AddListener(
				() =>
				{
					AudioManager.instance.PlaySound(tag, false);
				});
		}
	}
}
