/*
 * Shows a news item with a picture and an action button, then returns control through an optional
 * callback. Present takes the NewsData and callback; closing and the action button both dismiss
 * the window.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using Garmerel.UI;
using Garmerel.Utils;

public class NewsWindow : Window
{
	[SerializeField] private Text title;
	[SerializeField] private Text text;
	[SerializeField] private Button closeBtn;

	[SerializeField] private Text buttonTitle;
	[SerializeField] private Button gotoBtn;

	[SerializeField] private Image picture;

	private System.Action callback;
	private NewsData data;
	
	protected override void Initialize ()
	{
		closeBtn.onClick.AddListener(() => 
		{
			Dismiss(null);
			if (callback != null)
				callback();
		});

		gotoBtn.onClick.AddListener(() => 
		{
			GoTo();
		});
	}
	
	public override void Present (params object[] completion)
	{
		base.Present(completion);

		data = (NewsData)completion[0];
		// completion[1] may be null; each call site checks before invoking.
		callback = (System.Action)completion[1];

		title.text = data.title;
		text.text = data.text;
		buttonTitle.text = data.buttonTitle;
		StartCoroutine(LoadPicture(data.pictureURL));
	}
	
	private IEnumerator LoadPicture(string url)
	{
		// The picture path is relative to the Controls base URL.
		WWW www = new WWW(Controls.instance.Url + url);
		yield return www;
		
		Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
		picture.sprite = sprite;
	}
	
	private void GoTo()
	{
		// "link" opens the item's URL and calls back; "bank" and "market" only dismiss and call
		// back; any other target dismisses without calling back.
		switch (data.target)
		{
			case "link":
				Dismiss(null);
				Application.OpenURL(data.link);
				if (callback != null)
					callback();
				break;
			case "bank":
				Dismiss(null);
				if (callback != null)
					callback();
				break;
			case "market":
				Dismiss(null);
				if (callback != null)
					callback();
				break;
			default:
				Dismiss(null);
				break;
		}
	}
}
