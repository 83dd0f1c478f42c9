/*
 * Relabels a button OK, tints its image green, and adds a click listener that runs the given
 * action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShareCommand : ICommand
{
	private Color32 OKButtonColor = new Color32 (52, 206, 0, 255);
	
	public void Execute(params object[] args)
	{
		// Needs a Button, then an Action; the action may be null.
		var button = (Button)args[0];
		var action = (Action)args[1];
		
		button.onClick.AddListener(() => {
			if (action != null) action();
		});
		
		button.transform.Find("share_text").GetComponent<Text>().text = "OK";
		button.transform.Find("Image").GetComponent<Image>().color = OKButtonColor;
	}
}
