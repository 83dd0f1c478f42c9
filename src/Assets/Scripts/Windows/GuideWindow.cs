/*
 * Pages through a tutorial in which each page pairs a sprite from sprites with a localized text
 * keyed by its one-based page number. Button handlers move pageIndex within bounds and redraw the
 * page. Update hides the arrow at either end, and the handlers show it again once the index leaves
 * that end.
 */
using UnityEngine;
using UnityEngine.UI;
using Garmerel.UI;
using System.Collections.Generic;

public class GuideWindow : Window
{
	[SerializeField]
	private Text title;
	[SerializeField]
	private Text description;
	[SerializeField]
	private Button prevPageBtn;
	[SerializeField]
	private Button nextPageBtn;
	[SerializeField]
	private Button closeBtn;

    [SerializeField]
    private List<Sprite> sprites;
    [SerializeField]
    private Image image;

    private int pageIndex;

	protected override void Initialize()
	{
		closeBtn.onClick.AddListener(() => {
			Dismiss();
		});

		prevPageBtn.onClick.AddListener(() => {
			PrevPage();
		});

		nextPageBtn.onClick.AddListener(() => {
			NextPage();
		});
	}

	public override void Present(params object[] completion)
	{
		base.Present(completion);
		
		ShowPage();
	}

	private void PrevPage()
	{
        if (pageIndex > 0)
        {
            pageIndex--;
            ShowPage();
        }

        // Stepping back from the last page, for example from index 4 to 3 with five sprites, shows
        // the next arrow that Update hid.
        if (pageIndex == sprites.Count - 2)
        {
            nextPageBtn.gameObject.SetActive(true);
        }		
	}

	private void NextPage()
	{
        if (pageIndex < sprites.Count - 1)
        {
            pageIndex++;
            ShowPage();
        }

        // Moving from index 0 to 1 shows the previous arrow that Update hid on the first page.
        if (pageIndex == 1)
        {
            prevPageBtn.gameObject.SetActive(true);
        }	
	}

	private void ShowPage()
	{
        // Keys are one-based: pageIndex 0 reads helpWindowText1.
        description.text = LocaleManager.instance.GetItem("helpWindowText" + (pageIndex + 1));
        // sprites must not be empty, or this indexing throws.
        image.sprite = sprites[pageIndex];
	}

	private void Update()
	{
		PageBtnListiner();
	}

	/// <summary>
	/// Because this runs every frame, an arrow disappears within a frame of reaching an end,
	/// including the first page right after Present.
	/// </summary>
	private void PageBtnListiner()
	{
		if (pageIndex == 0 && prevPageBtn.gameObject.activeSelf)
		{
			prevPageBtn.gameObject.SetActive(false);
		}

        if (pageIndex == sprites.Count - 1 && nextPageBtn.gameObject.activeSelf)
		{
			nextPageBtn.gameObject.SetActive(false);
		}
	}
}
