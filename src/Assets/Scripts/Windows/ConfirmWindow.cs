/*
 * Shows a yes/no prompt with a caller-supplied title and description, reports the choice through a
 * callback and then dismisses itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;

public class ConfirmWindow : Window
{
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text description;
	[SerializeField]
	private Button cancelBtn;
	[SerializeField]
	private Button confirmBtn;

    protected override void Initialize()
	{

	}

    public override void Present(params object[] completion)
	{
		base.Present(completion);
			
		title.text = (string)completion[0];
		description.text = (string)completion[1];

        // completion must hold title, description and an Action<bool>. Cancel reports false and
        // confirm reports true. A null action only dismisses.
        Action<bool> action = (Action<bool>)completion[2];
		
		cancelBtn.onClick.AddListener(() => {
            if (action != null)
            {
                action(false);
            }

			Dismiss();
		});

		confirmBtn.onClick.AddListener(() => {
            if (action != null)
            {
                action(true);
            }

			Dismiss();
		});
	}
}
