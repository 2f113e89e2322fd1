/*
 * Wires the accept and cancel buttons of one present entry in a list managed by PresentsUI. Start
 * resolves the parent entry and the shared PresentsUI, hooks the button events, and registers a
 * pair of actions so PresentsUI can accept every entry at once. A single accept passes a network
 * check and may ask for confirmation when the present carries lives and lives are full. It then
 * runs ClickProcess, which applies the gift, records the notification id, and slides out and
 * destroys the entry. The static alertIsShowing flag is shared by all instances, and OnDestroy
 * unregisters the actions and re-sorts the grid.
 */
using UnityEngine;
using System;
using TALTETRA;
using PFExtensions;
using Facebook.MiniJSON;

/// <summary>
/// Callbacks handed to PresentsUI for batch accepting: acceptAction may raise the lives
/// confirmation, while acceptWithoutAlertAction accepts at once without applying the drop.
/// </summary>
public struct PresentsItemButtonsActions
{

	public PresentsItemButtonsActions(Action acceptAction, Action acceptWithoutAlertAction)
	{
		this.acceptAction = acceptAction;
		this.acceptWithoutAlertAction = acceptWithoutAlertAction;
	}

	public Action acceptAction
	{
		get;
		private set;
	}

	public Action acceptWithoutAlertAction
	{
		get;
		private set;
	}
}

public class PresentsItemButtonsController : MonoBehaviour
{
	#region Variables

	private const float fadeTime = 0.15f;

	private GameObject windowViewGameObject;

	private PresentsItemController presentController;

	private PresentsUI presentsUI;

	private PresentsItemButtonsActions buttonsActions;

	[SerializeField]
	private bool isLandscape;

	[SerializeField]
	private GameObject acceptButton;

	[SerializeField]
	private GameObject cancelButton;

	/// <summary>
	/// Static, so one confirmation covers every entry in a batch accept; it is set when the dialog
	/// opens and cleared by the dialog's callback.
	/// </summary>
	private static bool alertIsShowing;

	#endregion

	#region Pending

	/// <summary>
	/// References are resolved first because every handler and both registered actions read
	/// presentController and presentsUI. isLandscape selects which PresentsUI action list receives
	/// this entry.
	/// </summary>
	private void Start()
	{
		windowViewGameObject = transform.parent.gameObject;
		presentController = gameObject.GetComponentInParent<PresentsItemController>();

		presentsUI = FindObjectOfType<PresentsUI>();

		UIEventListener.Get(acceptButton).onClick += OnAcceptClick;
		// Cancel listens to onPress and acts only on the press-down event, when isPressed is true.
		UIEventListener.Get(cancelButton).onPress += OnCancelClick;

		Action acceptAction = () =>
		{
			AcceptForGetAll();
		};

		Action acceptWithoutAlertAction = () =>
		{
			ClickProcess(false);
		};

		buttonsActions = new PresentsItemButtonsActions(acceptAction, acceptWithoutAlertAction);
		presentsUI.AddGetAllActionInList(isLandscape, buttonsActions);
	}

	private void OnAcceptClick(GameObject btn)
	{
		NetworkChecker.CheckConnection(Accept);
	}

	private void OnCancelClick(GameObject btn, bool isPressed)
	{
		if(isPressed)
		{
			NetworkChecker.CheckConnection(Cancel);
		}
	}

	private void Cancel()
	{
		presentsUI.cancelIds.Add(presentController.notificationID);
		// Destruction waits fadeTime, 0.15 seconds.
		Destroy(presentController.gameObject, fadeTime);
		DecreaseVirality();
	}

	private void Accept()
	{
		ViralityLibItem item = ViralityLibrary.instance.GetItem(presentController.viralityID);

		Action<bool> confirmAction = (bool isOK) =>
		{
			if (isOK)
			{
				ClickProcess(false);
			}
		};

		// If the drop includes lives and lives are full, the user must confirm. A confirmed accept
		// runs ClickProcess(false), which skips ApplyDrop, while the else branch applies it.
		if (item.drops.GetLivesItem() != null && UserData.instance.life.isFull)
		{
			Debug.Log(" WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetIte");
			WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetItem("gifts-lost-lives"), confirmAction);
		}
		else
		{
			ClickProcess();
		}
	}

	/// <summary>
	/// Batch variant of Accept. The first entry needing confirmation opens it, and later entries in
	/// the same batch see alertIsShowing and do nothing. On OK, PresentsUI runs every
	/// acceptWithoutAlert action in this orientation's list, and the flag is cleared whatever the
	/// answer.
	/// </summary>
	private void AcceptForGetAll()
	{
		ViralityLibItem item = ViralityLibrary.instance.GetItem(presentController.viralityID);

		Action<bool> confirmAction = (bool isOK) =>
		{
			if (isOK)
			{
				presentsUI.InvokeAcceptWithoutAlertActionsFromList(isLandscape);
			}

			alertIsShowing = false;
		};

		if (item.drops.GetLivesItem() != null && UserData.instance.life.isFull)
		{
			if(!alertIsShowing)
			{
				Debug.Log(" WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetIte");
				WindowsManager.instance.ShowConfirm(LocaleManager.instance.GetItem("gifts-lost-lives"), confirmAction);
				alertIsShowing = true;
			}
		}
		else
		{
			ClickProcess();
		}
	}

	private void ClickProcess(bool needDrop = true)
	{
		// Once the request count reaches the limit, all buttons tagged AcceptButtonsPR are
		// disabled and the method returns before anything is recorded or destroyed.
		if(UserData.instance.sendRequestCount >= Controls.instance.sendRequestLimit)
		{
			GameObject[] acceptObjs = GameObject.FindGameObjectsWithTag("AcceptButtonsPR");
			
			foreach(GameObject acceptObj in acceptObjs)
			{
				NguiHelper.setButtonEnabled(acceptObj.GetComponent<UIButton>(), false);
				presentsUI.TurnOffGetAllButton();
			}
			
			Debug.Log("YOU EXCEEDED REQUEST DAILY LIMIT");
			return;
		}

		ViralityLibItem item = ViralityLibrary.instance.GetItem(presentController.viralityID);
		Debug.Log("Virality ID:" + item.id);
		// Item id 1 also sends a life to the sender, with no callback.
		if(item.id == 1)
			RequestVirality.GiveLife(presentController.friend_id, null);
		if(needDrop)
		{
			presentsUI.ApplyDrop(item, presentController.friend_id);
		}

		LogTable.AddTransactionPlatformAction(item.id, true, presentController.friend_id, UserData.instance.socialID, "referrer");

		presentsUI.acceptIds.Add(presentController.notificationID);
		DecreaseVirality();
		TweenPosition.Begin(presentController.gameObject, fadeTime, new Vector3(-560.0f, presentController.gameObject.transform.localPosition.y, 0.0f));
		Destroy(presentController.gameObject, fadeTime);
	}

	/// <summary>
	/// Decrements the shared virality count but never below zero; at zero it only logs a warning.
	/// </summary>
	public void DecreaseVirality()
	{
		if(UserData.instance.viralityCount > 0)
		{
			UserData.instance.viralityCount--;
		}
		else
		{
			Debug.LogWarning("Virality count less 0");
		}
	}

	private void Update()
	{
		// An expired entry slides out, and its parent window object is destroyed after the fade.
		if(presentController.timeExpired)
		{
			TweenPosition.Begin(presentController.gameObject, fadeTime, new Vector3(-560.0f, presentController.gameObject.transform.localPosition.y, 0.0f));
			presentsUI.ResortGrid(presentController.transform.localPosition.y);
			Destroy(windowViewGameObject, fadeTime);
		}
	}

	private void OnDestroy()
	{
		presentsUI.RemoveGetAllActionFromList(isLandscape, buttonsActions);

		presentsUI.ResetScrollView();
		// The get-all button is turned off when the grid count is exactly 1.
		if (presentsUI.GetLeftedItemGridCount() == 1)
		{
			presentsUI.TurnOffGetAllButton();
		}

		presentsUI.ResortGrid(presentController.transform.localPosition.y);
	}
	#endregion
}
