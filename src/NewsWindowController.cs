/*
 * Shows a news item with a title, text, a picture and an action button. Load fills the window,
 * hooks both buttons and opens it. The action button opens the news link. Either button closes the
 * window, after which the optional callback runs.
 */
using UnityEngine;
using System;

public class NewsWindowController : WindowController
{
	[SerializeField]
	private UILabel title;
	[SerializeField]
	private UILabel description;
	[SerializeField]
	private UILabel buttonTitle;
	[SerializeField]
	private GameObject closeBtn;
    [SerializeField]
    private GameObject doBtn;

	[SerializeField]
	private DownloadTexTop picture;

	private NewsData data;

	private Action callback;

	public void Load(NewsData data, Action callback = null)
	{
		this.data = data;
		this.callback = callback;
		
		title.text = data.title;
		buttonTitle.text = data.buttonTitle;
		description.text = data.description;
        
		// The picture object is turned off, given the new URL and turned on again, so it is
		// activated with the URL already set.
		picture.gameObject.SetActive(false);

        picture.url = data.pictureURL;
        
        picture.gameObject.SetActive(true);

		// The handlers are attached in Load rather than Start, so the buttons respond only after
		// Load has run.
		UIEventListener.Get(closeBtn).onClick += OnCloseClick;
		UIEventListener.Get(doBtn).onClick += OnDoClick;

		Open();
	}

	private void OnCloseClick(GameObject btn)
	{
		Close(false);
	}

	private void OnDoClick(GameObject btn)
	{
		Application.OpenURL(data.link);
		Close(false);
	}

	protected override void OnClosed()
	{
		base.OnClosed();

		if (callback != null)
		{
			callback();
		}
	}
}
