/*
 * Lists the current daily quests, sizes the window to fit them, and lets the player collect their
 * summed money award once every quest is complete. Initialize totals the award and builds one item
 * per quest. The take button pays the total, clears the quests, saves and dismisses. Dismiss then
 * runs the Action that Present received, whichever button closed the window.
 */
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;

public class QuestsWindow : Window
{
	
	public GridLayoutGroup grid;
	public GameObject itemPrefab;
	
	[SerializeField] private Button takeButton;
	[SerializeField] private Button closeBtn;
	
	[SerializeField] private Text awardText;
	
	[SerializeField] private RectTransform frame;
	[SerializeField] private RectTransform background;
	
	[SerializeField] private Animator questsWindowAnimator;
	
	private System.Action callback;
	private int award;
	
	private int awardCountTextOffset_X = 50;
	
	private float backgroundDeltaPerItem = 80;
	private float frameDeltaPerItem = 400;	
	
	public override void Present(params object[] completion)
	{
		base.Present(completion);
		// The first argument must be an Action: another type throws on the cast, while null leaves
		// callback null and Dismiss skips it.
		callback = (System.Action)completion[0];
	}

	protected override void Initialize()
	{
		base.Initialize();
		foreach (var quest in QuestManager.instance.currentDailyQuests)
		{
			award += quest.bQuest.drop.count;    
		}
		takeButton.onClick.AddListener(() =>
		{
			UserData.instance.money.AddCount(Currency.Moneys, award);
			QuestManager.instance.currentDailyQuests.Clear();
			UserData.instance.Save();
			Dismiss();
		});
		
		closeBtn.onClick.AddListener(() => {
			Dismiss();
		});
		
		foreach (var quest in QuestManager.instance.currentDailyQuests)
		{
			var item = CreateItem();
	        var questItem = item.GetComponent<QuestItem>();
			questItem.Init(quest);
		}
		
		// Heights grow only for items past the first: three quests add 160 to the background and
		// 800 to the frame, and an empty list shrinks them by 80 and 400.
		background.sizeDelta += new Vector2(0, backgroundDeltaPerItem*(QuestManager.instance.currentDailyQuests.Count - 1));
		frame.sizeDelta += new Vector2(0, frameDeltaPerItem*(QuestManager.instance.currentDailyQuests.Count - 1));
		
		
		awardText.text = award.ToString();
		
		CheckAllComplete();
		TutorialCheck();
	}
	
	private void TutorialCheck()
	{
		if (!TutorialManager.Instance.TutorialIsComplete)
		{
			TutorialManager.Instance.dailyQuestCompleted = true;
			SceneManager.instance.ShowMainMenu();
		}		
	}
	
	public virtual GameObject CreateItem()
    {
        var instance = Instantiate(itemPrefab) as GameObject;
        instance.transform.SetParent(grid.transform);
        instance.transform.localScale = Vector3.one;

        return instance;
    }
	
	private void CreateItems()
	{
		foreach (var quest in QuestManager.instance.currentDailyQuests)
		{
	        var item = CreateItem();
	        var questItem = item.GetComponent<QuestItem>();
			questItem.Init(quest);
			award += quest.bQuest.drop.count;    
		}
	}	
	
	/// <summary>
	/// Returns at the first unfinished quest, so the take button stays hidden unless all quests are
	/// complete, which includes an empty list.
	/// </summary>
	private void CheckAllComplete()
	{
		foreach (var quest in QuestManager.instance.currentDailyQuests)
		{
			if (!quest.isCompleted)
			{
				return;	
			}
		}

		takeButton.gameObject.SetActive(true);		
		questsWindowAnimator.Play("QuestsTakeButton");
		
		//fix text on button (because of animation)
		awardText.transform.localPosition -= new Vector3(awardCountTextOffset_X, 0, 0);
		awardText.transform.parent.GetComponent<Text>().enabled = false;
		
	}	
	
	public override void Dismiss(System.Action completion = null)
	{
		base.Dismiss(completion);
		
		if (callback != null)
			callback();
	}
	
}
