/*
 * Fills one quest row from a QuestData. It shows the localized title and a type-based icon, then
 * downloads a picture from the base URL plus the quest's picture path and swaps it in if the
 * download succeeds. It also shows the target and current counts, and when the quest is completed
 * it shows the marker and hides the counter group.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class QuestItem : MonoBehaviour {
    [SerializeField]
	private Image questImage;
    [SerializeField]
	private Text questDescription;
    [SerializeField]
	private Text needCount;
    [SerializeField]
	private Text currentCount;
    [SerializeField]
    private GameObject marker;

	public void Init(QuestData questData)
	{
		this.questDescription.text = LocaleManager.instance.GetItem(questData.bQuest.title);

        questImage.sprite = QuestManager.instance.GetQuestIcon(questData.bQuest.GetType().ToString());
		StartCoroutine(LoadingIcon(Controls.instance.Url + questData.bQuest.pictureUrl));

        // A target of 0 is displayed as "1".
        if (questData.bQuest.value == 0)
            this.needCount.text = "1";
        else
            this.needCount.text = questData.bQuest.value.ToString();

        currentCount.text = questData.value.ToString();
        marker.SetActive(questData.isCompleted);
        // Hides the parent object of the needed-count text, so the whole counter group disappears
        // once the quest is completed.
        needCount.transform.parent.gameObject.SetActive(!questData.isCompleted);

		// Only while the tutorial is incomplete and only for quest id 136, the description has
		// "1000" replaced with "100".
		if ((!TutorialManager.Instance.TutorialIsComplete)&&(questData.bQuest.id == 136)){
			TutorialCheck();
		}
	}

	private void TutorialCheck(){
		questDescription.text = questDescription.text.Replace("1000", 100.ToString());
	}

    IEnumerator LoadingIcon(string url)
    {
		// An empty URL ends the coroutine without a request, keeping the type icon.
		if (string.IsNullOrEmpty (url))
			yield break;

        WWW www = new WWW(url);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            Sprite icon = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
            this.questImage.sprite = icon;
        }
    }
}
