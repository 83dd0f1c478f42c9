/*
 * Lists one shop item per buff library entry and, in the level scene, also shows its background
 * and a back button. Awake builds the items before Present runs; once the show animation finishes,
 * TutorialCheck may walk a first-time player through buying the third item. That purchase
 * resurrects the character, clears visible obstacles and resumes the level.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Garmerel.UI;

public class SkillsPanel : Panel {
	[SerializeField]
	private Button backBtn;

	/// <summary>
	/// Filled in library order by LoadItems; TutorialCheck relies on index 2 existing.
	/// </summary>
	private List<BuffShopItem> buffs = new List<BuffShopItem>();

	public override void Present(params object[] completion) {
		base.Present(completion);

		GetComponent<RectTransform>().offsetMin = Vector2.zero;
		GetComponent<RectTransform>().offsetMax = Vector2.zero;

		// The tutorial is deferred so its highlight appears only after the panel has finished
		// appearing.
		GetFinishAnimationCallback().onShowAnimationComplete += TutorialCheck;
	}

	private void Awake() {
		if(SceneManager.instance.scene == Scenes.LevelScene) {
			GetComponent<Image>().enabled = true;
			backBtn.gameObject.SetActive(true);

			backBtn.onClick.AddListener(() => {
				if(SceneManager.instance.scene == Scenes.LevelScene) {
					DestroyIt();
				} else {
					Dismiss();
				}

				WindowsDelegate.instance.ShowLocationInfo(LevelController.id, new int[4]{(int)BuffLibrary.Buffs.Coin, (int)BuffLibrary.Buffs.Gold_Horseshoe, (int)BuffLibrary.Buffs.Heart, (int)BuffLibrary.Buffs.Pepper});
			});
		}

		LoadItems();
	}

	private void TutorialCheck() {		
		if (SceneManager.instance.scene == Scenes.LevelScene && !TutorialManager.Instance.TutorialIsComplete) {
			// The tutorial purchase is made free by setting the price to 0 before the buy button
			// is clicked from code.
			buffs[2].SetPrice(0, Currency.Moneys);					
			Button buyButton = buffs[2].transform.Find("BuyBtn").GetComponent<Button>();
			
			TutorialManager.Instance.ShowHighlighOnUI(buffs[2].transform, () => {
				buyButton.onClick.Invoke();
				TutorialManager.Instance.HideHighlight();
				TutorialManager.Instance.HidePopup();
				TutorialManager.Instance.lifeBuffPurchased = true;
				DestroyIt();
				Reincarnation();
				UserData.instance.buffs.AddCount(BuffTypes.Life, -1);
				TutorialManager.Instance.TurnOffTutorialButton(buyButton);
			});		
			TutorialManager.Instance.ShowTutorialButton(buyButton);
			TutorialManager.Instance.ShowPopup("tutorial_4");
		}
	}

	private void Reincarnation() {
		AchievementsManager.instance.WriteAchievemetProgress("FailRessurect", "ressurection", "none", string.Empty, 1);
		Player.Contollers.level.restartCount++;

		// Only obstacles currently visible on screen are recycled back to the pool; objects tagged
		// SpecialEventObj are kept.
		Obstacle[] holes = FindObjectsOfType<Obstacle>();
		for(int i = 0; i<holes.Length; i++) {
			if(holes[i].renderer.isVisible && holes[i].tag != "SpecialEventObj") {
				ObjectPoolExtensions.Recycle(holes[i].gameObject);
			}
		}

		Player.Contollers.character.animator.SetBool("inHole", false);
		Player.Contollers.character.animator.SetBool("isRunning", true);
		Player.Contollers.character.animator.Play("Idle");

		// Subscribed before ResumeGame so the handler catches the resume, and OnResume removes
		// itself so it runs only once.
		LevelController.OnResume += OnResume;
		Player.Contollers.level.ResumeGame(true);
		Dismiss();		
	}

	private void OnResume() {
		Player.Contollers.character.Reincarnation(false);		
		Player.Contollers.ui.SetPauseBtnState(true);
		LevelController.OnResume -= OnResume;
	}
    
	private void LoadItems() {	
		float height = 0;

		foreach(BuffLibItem buff in BuffLibrary.instance.items) {					
			BuffShopItem item = CreateItem(buff);
			buffs.Add(item);
			// Each row adds cell height plus spacing; for example, 4 buffs with a 120 cell and 10
			// spacing give a content height of 520.
			height += grid.cellSize.y + grid.spacing.y;
		}

		grid.GetComponent<RectTransform>().sizeDelta = new Vector2(grid.GetComponent<RectTransform>().sizeDelta.x, height);
	}

	public BuffShopItem CreateItem(BuffLibItem buffLibItem) {
		GameObject itemObject = base.CreateItem();
		BuffShopItem item = itemObject.GetComponent<BuffShopItem>();
		item.Init(buffLibItem);

		return item;
	}

	public void DestroyPanel() {
		DestroyIt();
	}
}
