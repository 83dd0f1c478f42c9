/*
 * Passes each click on its Button to OnStarClick subscribers, along with the star count set in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateStarButton : MonoBehaviour 
{
	[SerializeField]
	private int starsNumber;

	public event RateStarDelegate OnStarClick;

	void Awake()
	{
		this.GetComponent<Button>().onClick.AddListener(() => 
		{
				if(this.OnStarClick != null)
					this.OnStarClick(starsNumber);
		});
	}

	public delegate void RateStarDelegate(int number);
}
