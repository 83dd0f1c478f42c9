/*
 * Shows one item per current daily quest and sums their drop counts into an award, then toggles
 * between an in-progress view with a paid quest change and a completed view with a take button.
 * Changing quests charges money and rebuilds the items, or opens the bank if the charge fails.
 * Taking pays the award, clears the daily quests and saves. A tutorial may walk through these
 * controls once the show animation ends.
 */
using UnityEngine;
using Garmerel.UI;
using Garmerel.Server;
using System.Collections.Generic;
using UnityEngine.UI;

public class QuestsPanel : Panel {
	[SerializeField]
	private Button changeButton;
	[SerializeField]
	private Text awardCount;
	[SerializeField]
	private Text changePrice;
	[SerializeField]
	private Button takeButton;
	[SerializeField]
	private Text allCompleteText;
	[SerializeField]
	private Text awardText;
	[SerializeField]
	private Text wantNewQuests;

	/// <summary>
	/// Spawned quest item objects, kept so they can be destroyed on a change or hidden after
	/// collecting.
	/// </summary>
	private List<GameObject> questItems = new List<GameObject>();
	/// <summary>
	/// Starts true and is set false by CreateItems if any quest is unfinished; CheckView reads it.
	/// </summary>
	private bool allComplete = true;
	private int award = 0;

	protected override void Initialize() {
		base.Initialize();

		CreateItems();

		if(QuestManager.instance.currentDailyQuests.Count > 0) {
			// The price is indexed by the remaining quest count minus one: with three quests,
			// questChangePrices[2] is shown.
			changePrice.text = Controls.instance.questChangePrices[QuestManager.instance.currentDailyQuests.Count - 1].ToString();	
		}

		changeButton.onClick.AddListener(() => {
			int price = Controls.instance.questChangePrices[QuestManager.instance.currentDailyQuests.Count - 1];
			if(UserData.instance.money.SubtractMoney(Currency.Moneys, price)) {							
				changePrice.text = price.ToString();
				
				for(int i = 0; i < questItems.Count; i++) {
					Destroy(questItems[i]);
				}

				questItems.Clear();
				QuestManager.instance.ChangeQuests();
				CreateItems();
			} else {
				// When there is not enough money, the bank opens, and its back button returns to
				// this quests panel.
				MenuUI.instance.backBtnCallback = () => {
					PanelsDelegate.instance.ShowQuests();
				};
				PanelsDelegate.instance.ShowBankMoneys(null, false);
			}			
		});

		takeButton.onClick.AddListener(() => {
			UserData.instance.money.AddCount(Currency.Moneys, award);			
			ShowAllComplete();
			
			QuestManager.instance.currentDailyQuests.Clear();
			AchievementsManager.instance.WriteAchievemetProgress("Quests", "collect", "daily", string.Empty, award);

			foreach(GameObject item in questItems) {
				item.SetActive(false);
			}
			UserData.instance.Save();
		});

		CheckView();
		// With no quests left, the completed view overrides what CheckView just set.
		if(QuestManager.instance.currentDailyQuests.Count == 0) {
			ShowAllComplete();
		}

		GetFinishAnimationCallback().onShowAnimationComplete += TutorialCheck;
	}

	private void TutorialCheck() {
		TutorialManager tm = TutorialManager.Instance;
		if(!tm.TutorialIsComplete && TutorialManager.Instance.dailyQuestCompleted) {
			// Three highlights run in a chain: the first quest item, the award count, then the
			// take button. Each callback hides the current highlight and popup before the next is
			// shown, and the last one collects the award by invoking the take button's click.
			tm.ShowHighlighOnUI(questItems[0].transform, ()=>{
				tm.HideHighlight();
				tm.HidePopup();

				tm.ShowHighlighOnUI(awardCount.transform, ()=>{
					tm.HideHighlight();
					tm.HidePopup();

					tm.ShowHighlighOnUI(takeButton.transform, ()=>{
						tm.HideHighlight();
						tm.HidePopup();
						UserData.instance.isTutorialComplete = true;
						takeButton.onClick.Invoke();
					});
					tm.ShowPopup("tutorial_11");
					tm.ShowTutorialButton(takeButton);
				});
				tm.ShowPopup("tutorial_10", true);
			});
			tm.ShowPopup("tutorial_9");
		}
	}

	private void CreateItems() {
		foreach(QuestData quest in QuestManager.instance.currentDailyQuests) {
			GameObject item = CreateItem();
			QuestItem questItem = item.GetComponent<QuestItem>();
			questItems.Add(item);
			questItem.Init(quest);
			award += quest.bQuest.drop.count;

			if(!quest.isCompleted) {
				allComplete = false;
			}
		}
	}

	public override void Present(params object[] completion) {
		base.Present(completion);
	}

	private void CheckView() {
		awardCount.text = award.ToString();

		awardText.gameObject.SetActive(!allComplete);
        allCompleteText.gameObject.SetActive(allComplete);
		wantNewQuests.gameObject.SetActive(!allComplete);
		changeButton.gameObject.SetActive(!allComplete);
		takeButton.gameObject.SetActive(allComplete);
	}

	private void ShowAllComplete() {
		awardCount.gameObject.SetActive(false);
		awardText.gameObject.SetActive(false);
		allCompleteText.gameObject.SetActive(true);
		awardCount.transform.parent.gameObject.SetActive(false);
		wantNewQuests.gameObject.SetActive(false);
		allCompleteText.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		takeButton.gameObject.SetActive(false);
		changeButton.gameObject.SetActive(false);
	}

	public void DestroyPanel() {
		DestroyIt();
	}

}
