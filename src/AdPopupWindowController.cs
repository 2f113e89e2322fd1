/*
 * Shows a promotional popup whose texts and picture are looked up by the given dotID. Load must
 * run first: it fills the labels, wires the two buttons and subscribes to orientation changes. The
 * orientation handler picks the landscape or portrait drop panel and builds the boost previews
 * into it. Either button reports its choice through the optional callback and closes the window.
 * Closing removes the orientation subscription.
 */
using UnityEngine;

public class AdPopupWindowController : WindowController {

	[SerializeField] private UILabel title;
	[SerializeField] private UILabel description;
	[SerializeField] private UILabel buttonTitle;
	[SerializeField] private GameObject closeBtn;
	[SerializeField] private GameObject doBtn;
	[SerializeField] private DownloadTexTop picture;
	[SerializeField] private GameObject dropPanelLandscape;
	[SerializeField] private GameObject dropPanelPortrait;
	[SerializeField] private GameObject boostItem;
	private GameObject dropPanel;
	private System.Action<bool> callback;

	/// <summary>
	/// Entry point. Each call adds the button and orientation handlers again, so call it once per
	/// popup instance.
	/// </summary>
	public void Load(int dotID, System.Action<bool> callback = null) {
		this.callback = callback;

		// Every locale key is the fixed prefix plus dotID; for example, dotID 3 reads
		// "integration-popup-title-3".
		title.text = LocaleManager.instance.GetItem("integration-popup-title-" + dotID);
		buttonTitle.text = LocaleManager.instance.GetItem("integration-popup-button-" + dotID);
		description.text = LocaleManager.instance.GetItem("integration-popup-description-" + dotID);

		// The picture object is turned off before the url changes and back on after it, so its
		// enable logic runs again with the new url.
		picture.gameObject.SetActive(false);
		picture.url = LocaleManager.instance.GetItem("integration-popup-picture-" + dotID);
		picture.gameObject.SetActive(true);

		UIEventListener.Get(closeBtn).onClick += OnCloseClick;
		UIEventListener.Get(doBtn).onClick += OnDoClick;

		GlobalSceneManager.instance.onScreenOrientationChange += OnOrientationChange;
		// This call has to come before CreateDrops below, because it sets dropPanel, which
		// CreateDrops reads.
		OnOrientationChange(Screen.orientation);

		CreateDrops();

		Open();
	}

	/// <summary>
	/// Gets the boost drops from the integration library entry with id BELVEMEX_ID. For each one it
	/// adds a preview to the UITable under the active panel's "place" child, then repositions the
	/// table.
	/// </summary>
	private void CreateDrops() {
		IntegrationLibItem integrationLib = IntegrationLibrary.instance.GetItem(IntegrationLibrary.BELVEMEX_ID);

		UITable dropPlace = dropPanel.transform.FindChild("place").GetComponent<UITable>();

		foreach (BoostDropItem boostDrop in integrationLib.drops.GetBoostItems()) {
			AddBoostPreview(BoostLibrary.instance.GetItem(boostDrop.libItem), dropPlace);
		}
		dropPlace.Reposition();
	}

	private void AddBoostPreview(BoostLibItem data, UITable table) {
	}

	/// <summary>
	/// The newOrientation argument is ignored; the live Screen.orientation decides. Landscape and
	/// LandscapeRight pick the landscape panel, and every other value picks the portrait panel.
	/// </summary>
	private void OnOrientationChange(ScreenOrientation newOrientation) {
		bool iPad = false;
		if (Screen.orientation == ScreenOrientation.Landscape || Screen.orientation == ScreenOrientation.LandscapeRight || iPad) {
			dropPanelLandscape.SetActive(true);
			dropPanelPortrait.SetActive(false);

			dropPanel = dropPanelLandscape;

		} else {
			dropPanelLandscape.SetActive(false);
			dropPanelPortrait.SetActive(true);

			dropPanel = dropPanelPortrait;
		}

		CreateDrops();
	}

	/// <summary>
	/// The callback receives false when the player closes and true from the action button. A null
	/// callback is skipped.
	/// </summary>
	private void OnCloseClick(GameObject btn) {
		if (callback != null) {
			callback(false);
		}
		Close(false, true);
	}

	private void OnDoClick(GameObject btn) {
		if (callback != null) {
			callback(true);
		}
		Close(false, true);
	}

	protected override void OnClosed() {
		base.OnClosed();

		// Unsubscribing here keeps the global orientation event from calling into a closed window.
		GlobalSceneManager.instance.onScreenOrientationChange -= OnOrientationChange;
	}
}
