/*
 * Plays "Grass" on the tapped menu button and "GrassInverse" on the one tapped before, which is
 * tracked in a static animator shared by all buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuButton : MonoBehaviour {
    public static Animator lastButton;

	private Animator animator;

	void Awake () {
		this.animator = this.GetComponent<Animator>();

		this.GetComponent<Button>().onClick.AddListener(() =>
			{
				if(lastButton != null && lastButton != this.animator)
					lastButton.Play("GrassInverse");

				lastButton = animator;
				animator.Play("Grass");
			});
	}
}
