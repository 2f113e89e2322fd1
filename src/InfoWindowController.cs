/*
 * A one-button message window. Load sets the title only when it is non-null and non-empty,
 * otherwise the label keeps its text; it also sets the description and stores the callback. OK
 * closes the window first and then invokes the callback if one was given.
 */
using UnityEngine;
using System;

public class InfoWindowController : WindowController
{
	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel descriptionLabel;
	[SerializeField]
	private GameObject okBtn;
	
	private Action callback;

	protected override void Start()
	{
		base.Start();

		UIEventListener.Get(okBtn).onClick += OnOKClick;

		Open();
	}

	public void Load(string title, string description, Action callback)
	{
		if (title != null && title.Length > 0)
		{
			titleLabel.text = title;
		}
		descriptionLabel.text = description;

		this.callback = callback;
	}

	private void OnOKClick(GameObject btn)
	{
		Close();

		if (callback != null)
		{
			callback();
		}
	}
}
