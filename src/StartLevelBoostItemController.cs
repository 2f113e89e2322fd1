/*
 * Shows one boost in the start-level window in one of three states. Only the icon shows when the
 * player does not meet the boost's needs, a toggle with the owned count shows when the boost is in
 * stock, and an add button shows otherwise. Load stores the data and callbacks and sets the state,
 * and UpdateBoost recomputes the state. The add button opens the buy window, whose completion
 * calls back to the content controller so every item refreshes. Toggle changes are forwarded as
 * select or deselect.
 */
using UnityEngine;

public class StartLevelBoostItemController : MonoBehaviour
{
	[SerializeField] private GameObject addBtn;
	[SerializeField] private UIToggle toggle;
	[SerializeField] private UISprite icon;

	private BoostLibItem boostLibItem;
	private LevelLibItem levelLibItem;

	private System.Action<bool, BoostLibItem> selectBoostCallback;
	private System.Action buyClickCallback;
	
	void Start()
	{
		UIEventListener.Get(addBtn).onClick += OnAddClick;
		EventDelegate.Add(toggle.onChange, OnToggleChange);
	}
	
	public void Load(BoostLibItem libItem, System.Action<bool, BoostLibItem> selectBoostCallback, LevelLibItem levelLib, System.Action buyClickCallback)
	{
		this.boostLibItem = libItem;
		this.levelLibItem = levelLib;
		this.selectBoostCallback = selectBoostCallback;
		this.buyClickCallback = buyClickCallback;
		
		icon.spriteName = libItem.GetSpriteName();
		
		addBtn.gameObject.SetActive(true);
		toggle.gameObject.SetActive(false);
		
		bool isNotEnoughLevel = !this.boostLibItem.needs.TestIsPlayerMeets(UserData.instance);
		// A boost counts as owned only when its id is present with a count above zero. A missing
		// key gives false without indexing.
		bool hasBoostInInventory = UserData.instance.boosts.ContainsKey(this.boostLibItem.id) ? UserData.instance.boosts[this.boostLibItem.id] > 0 : false;
		
		if (isNotEnoughLevel)
		{
			addBtn.gameObject.SetActive(false);
			toggle.gameObject.SetActive (false);
		}
		else if (hasBoostInInventory)
		{
			addBtn.gameObject.SetActive(false);
			toggle.gameObject.SetActive (true);
			// The toggle's child named Label shows the owned count, for example 3 for three boosts
			// in stock.
			toggle.transform.FindChild("Label").GetComponent<UILabel>().text = UserData.instance.boosts[boostLibItem.id].ToString();
		}
	}
	
	/// <summary>
	/// When the player meets the needs but owns none of the boost, the item keeps whatever state it
	/// already shows.
	/// </summary>
	public void UpdateBoost ()
	{
		bool isNotEnoughLevel = !this.boostLibItem.needs.TestIsPlayerMeets(UserData.instance);
		bool hasBoostInInventory = UserData.instance.boosts.ContainsKey(this.boostLibItem.id) ? UserData.instance.boosts[this.boostLibItem.id] > 0 : false;
		
		if (isNotEnoughLevel)
		{
			addBtn.gameObject.SetActive(false);
			toggle.gameObject.SetActive (false);
		}
		else if (hasBoostInInventory)
		{
			addBtn.gameObject.SetActive(false);
			toggle.gameObject.SetActive (true);
			toggle.transform.FindChild("Label").GetComponent<UILabel>().text = UserData.instance.boosts[boostLibItem.id].ToString();
		}
	}
	
	public void PostLoad()
	{
	}
	
	private void AddBoostPreview(BoostLibItem data)
	{
	}
	
	private void OnAddClick(GameObject btn)
	{
		// Completing the buy window runs UpdateBoosts, which passes on to the content controller's
		// refresh.
		WindowsManager.instance.ShowBoostBuy(levelLibItem, boostLibItem.id, UpdateBoosts);
	}
	
	private void UpdateBoosts()
	{
		if (buyClickCallback != null)
		{
			buyClickCallback();
		}
	}

	private void OnToggleChange()
	{
		if (selectBoostCallback != null) {
			selectBoostCallback(toggle.value, boostLibItem);
		}
	}
}
