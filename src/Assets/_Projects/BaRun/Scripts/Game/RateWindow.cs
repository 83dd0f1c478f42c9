/*
 * Asks the player to rate the app with a five-star picker and three buttons. Each button dismisses
 * the window and then runs the Action passed as Present's first argument. Only the rate button
 * opens a page: the store listing at five stars, otherwise the support page.
 */
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;

public class RateWindow : Window
{	
	[SerializeField] private Button cancelBtn;
	[SerializeField] private Button laterBtn;
	[SerializeField] private Button rateBtn;
	
	[SerializeField] private RateStarButton[] starButtons;
	[SerializeField] private GameObject[] fullStars;		

	private System.Action callback;
	private int starsSetted = 5;
	
	protected override void Initialize()
	{
		base.Initialize();	
		
		cancelBtn.onClick.AddListener(() => {
			UserData.instance.isRated = true;
			Dismiss();
			if (callback != null)
				callback();
		});
		
		laterBtn.onClick.AddListener(() => {
			Dismiss();
			if (callback != null)
				callback();
		});
		
		rateBtn.onClick.AddListener(() => {
			Rate();
			Dismiss();
			if (callback != null)
				callback();
		});		
		
		for (int i=0; i<starButtons.Length; i++)
		{
			starButtons[i].OnStarClick += MarkStars;
		}
		
		MarkStars(5);
	}
	
	public override void Present(params object[] completion)
	{
		base.Present(completion);
		
		callback = (System.Action)completion[0];
	}		
	
	/// <summary>
	/// Shows the first count stars and hides the rest, so 3 of 5 lights indices 0 to 2. The count
	/// also picks Rate's destination.
	/// </summary>
	private void MarkStars(int count)
	{
		for (int i=0; i<fullStars.Length; i++)
		{
			if (i < count)
			{
				fullStars[i].SetActive(true);	
			}
			else fullStars[i].SetActive(false);
		}
		
		starsSetted = count;
	}
	
	private void Rate()
	{
		UserData.instance.socialRated = true;
		if (starsSetted == 5)
		{
			Application.OpenURL("market://details?id=com.garmerel.barunner");
		}
		else
		{
			Application.OpenURL(Controls.instance.supportPage);
		}
		
		UserData.instance.isRated = true;
		
		Debug.Log("Rate app");
	}	
	
	private void OnDestroy()
	{
		// Unsubscribes so the star buttons stop calling into a destroyed window.
		for (int i=0; i<starButtons.Length; i++)
		{
			starButtons[i].OnStarClick -= MarkStars;
		}
	}			
}
