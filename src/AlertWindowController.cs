/*
 * A yes/no alert window. Load fills the title and description and stores a callback. Start wires
 * the OK and Cancel buttons and opens the window. Either button closes the window first and then
 * reports true (OK) or false (Cancel) to the callback, if one was given.
 */
using UnityEngine;
using System;

public class AlertWindowController : WindowController
{
	[SerializeField]
	private GameObject okBtn;
	[SerializeField]
	private GameObject cancelBtn;

	[SerializeField]
	private UILabel titleLabel;
	[SerializeField]
	private UILabel descriptionLabel;

	private Action<bool> callback;

	protected override void Start()
	{
		base.Start();

		UIEventListener.Get(okBtn).onClick += OnOKClick;
		UIEventListener.Get(cancelBtn).onClick += OnCancelClick;

		Open();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	/// <summary>
	/// The title must not be null, and an empty title keeps the label's existing text. The callback
	/// may be null, in which case closing reports nothing.
	/// </summary>
	public void Load(string title, string description, Action<bool> callback = null)
	{
		if (title.Length > 0)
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
			callback(true);
		}
	}

	private void OnCancelClick(GameObject btn)
	{
		Close();

		if (callback != null)
		{
			callback(false);
		}
	}
}
