/*
 * Drives tutorial prompts: one reused highlight ring placed over UI or world targets, "Tutorial"
 * animator flags on buttons, and timed text popups. Each highlight request goes through
 * MakeAndResizeHighlight, which takes its size from the next entry in TutorialData.circleSizes, so
 * the order of calls picks each ring's size. Start marks the tutorial complete and sets the
 * progress flags to true. An OnGUI panel lets the same calls be tried on a chosen target when
 * debugging is on.
 */
using UnityEngine;
using Garmerel.UI;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour {

	public static TutorialManager Instance { get; private set; }

	public bool levelTutorialIsComplete;
	public bool isRocketUpgraded;
	public bool lifeBuffPurchased;
	public bool dailyQuestCompleted;
	public bool lastMenuUIStepShowed;



	public 	bool 				HighlightIsActive { get{

			// A highlight counts as active only if it exists and is active and enabled.
			if(highlight == null || !highlight.isActiveAndEnabled) 
				{return false;} 

				return true;} }


	public bool 				TutorialIsComplete {get{return UserData.instance.isTutorialComplete;}}

	[SerializeField]			GameObject			highlightPrefab;
	TutorialHighlight					highlight;
	public TutorialHighlight 			CurrentTutorialHighlight {get{return highlight;}}
	Transform				sceneCanvas;
	TutorialPopup						popup;
	TutorialData					data;
	/// <summary>
	/// Index of the next entry in circleSizes; each highlight request moves it forward by one.
	/// </summary>
	public int 				currentCircle;
	
	[SerializeField][Header("Debug")]
	bool					tutorialDebugEnabled;
	[SerializeField]	Transform 		targetForHighlight;

	TutorialHighlight GetCurrentHighlight()
	{
		if(sceneCanvas == null)
		{
			Canvas[] canvases = FindObjectsOfType<Canvas>();
			foreach(Canvas canvas in canvases)
			{
				// Every canvas whose name lacks "Loader" overwrites the last one, so the one found
				// last becomes the parent.
				if(!canvas.name.Contains("Loader"))
					sceneCanvas = canvas.transform;
			}
		}

		if(highlight == null)
		{
			// Made only once and then reused, so each request moves and resizes this same object.
			highlight = (Instantiate(highlightPrefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<TutorialHighlight>();
		}
		highlight.gameObject.transform.SetParent(sceneCanvas);
		// Scale is reset after reparenting so the ring keeps its prefab size under the canvas.
		highlight.transform.localScale = Vector3.one;
		highlight.gameObject.SetActive(true);
		return highlight;
	}

	public TutorialHighlight MakeAndResizeHighlight(System.Action highlightCallback = null)
	{
		TutorialHighlight	currentHighlight =	GetCurrentHighlight();
		// Once the sizes run out the ring keeps its last size. For example, with three sizes, the
		// fourth request leaves the third size in place.
		if(currentCircle<data.circleSizes.Length)
		{
			currentHighlight.GetComponent<RectTransform>().sizeDelta	=	data.circleSizes[currentCircle];
		}

		currentHighlight.SetHighlightCallback(highlightCallback);
		currentCircle ++;
		return currentHighlight;
	}

	private void TurnOffTutorial()
	{
	    UserData.instance.isTutorialComplete = true;
	    isRocketUpgraded = true;
	    lifeBuffPurchased = true;
	    dailyQuestCompleted = true;
	}

	public void ShowHighlighOnUI(Transform target, System.Action highlightCallback = null, float timer = 0f)
	{
		MakeAndResizeHighlight(highlightCallback).ShowOnUI(target, timer);
	}

	public void ShowHighlightOnWorld(Transform target, System.Action highlightCallback = null, float timer = 0f)
	{
		MakeAndResizeHighlight(highlightCallback).ShowOnWorld(target, timer);
	}


	public void	ShowTutorialButton(Button button) 
	{
		button.animator.SetBool("Tutorial", true);
	}

	public void	TurnOffTutorialButton(Button button) 
	{
		button.animator.SetBool("Tutorial", false);
	}

	public void HideHighlight()
	{
		if(highlight != null)
			highlight.gameObject.SetActive(false);
	}

	public void ShowPopup(string localeID, bool isRight=false, float timer = 0f)
	{
		if(popup != null)
			HidePopup();
		// The delayed HidePopup destroys whichever popup is current when it fires, which may be a
		// newer one.
		if(timer > 0f)
			this.Invoke(timer, HidePopup);
		popup = PopupDelegate.instance.ShowPopup(PopupDelegate.PopupType.Tutorial) as TutorialPopup;
		popup.PlayOnSide(isRight);
		popup.SetText(LocaleManager.instance.GetItem(localeID));
	}

	public void HidePopup()
	{
		if(popup != null)
			Destroy(popup.gameObject);
	}

	public void SetHighlightOffset(Vector3 offset)
	{
		// Works only after a highlight has been made by one of the Show calls.
		highlight.offset = offset;
	}

	void Awake()
	{
		Instance = this;
		// TutorialData must be on the same GameObject, because it supplies the circle sizes.
		data = GetComponent<TutorialData>();
	}

	void Start()
	{
		TurnOffTutorial();
	}

	void OnGUI()
	{
		// The debug buttons below act on targetForHighlight, which is set in the inspector.
		if(!tutorialDebugEnabled)
			return;
		
		if(GUILayout.Button("Show on Target UI"))
		{
			ShowHighlighOnUI(targetForHighlight, null, 1f);
		}
		
		if(GUILayout.Button("Show on Target WORLD"))
		{
			ShowHighlightOnWorld(targetForHighlight, null, 0f);
		}
		
		if(GUILayout.Button("Hide Highlight"))
		{
			HideHighlight();
		}
		
		if(GUILayout.Button("Show Tutorial Button"))
		{
			ShowTutorialButton(targetForHighlight.GetComponent<Button>());
		}
		
		if(GUILayout.Button("Show Popup"))
		{
			ShowPopup(string.Empty);
		}
		
		if(GUILayout.Button("Hide Popup"))
		{
			HidePopup();
		}
		
		
		if(GUILayout.Button("Set Offest"))
		{
			SetHighlightOffset(new Vector3(10,0,0));
		}
	}
}
