/*
 * Builds the boost selector of the start-level window and tracks which boosts the player picked.
 * On Start it spawns one item per boost id in the level's list, or hides the list and shows a
 * picture when the list is empty, then calls PostLoad on each item. Items report toggle changes to
 * SelectBoost, which adds or removes the id in StartBoosts. A purchase in any item refreshes all
 * items through UpdateBoosts.
 */
using UnityEngine;
using System.Collections.Generic;

public class StartLevelBoostContentController : MonoBehaviour
{
	public List<int> StartBoosts
	{
		get
		{
			return startBoosts;
		}
		private set
		{
		}
	}

	[SerializeField] private GameObject boostsContent;
	[SerializeField] private GameObject pictureContent;
	[SerializeField] private StartLevelWindowController windowController;
	[SerializeField] private GameObject boostItemPrefab;
	
	private List<int> startBoosts = new List<int>();
	private List<StartLevelBoostItemController> boostItems = new List<StartLevelBoostItemController>();
	
	void Start ()
	{
		LoadBoosts ();
		AddBoosts ();
	}
	
	private void LoadBoosts ()
	{
		// With no boosts for the level, the parent of the boosts content is hidden and the picture
		// takes its place.
		if (windowController.levelLib.boostBeforeStarts.Count == 0) {
			boostsContent.transform.parent.gameObject.SetActive (false);
			pictureContent.SetActive (true);
			return;
		}
		
		foreach (int boostId in windowController.levelLib.boostBeforeStarts) {
			StartLevelBoostItemController boostItem = NGUITools.AddChild (boostsContent, boostItemPrefab).GetComponent<StartLevelBoostItemController> ();
			BoostLibItem data = BoostLibrary.instance.GetItem (boostId);		
			
			boostItem.Load (data, SelectBoost, windowController.levelLib, UpdateBoosts);
			boostItems.Add (boostItem);
		}
	}
	
	private void AddBoosts ()
	{
		foreach (StartLevelBoostItemController boost in boostItems) {
			boost.PostLoad ();
		}
	}
	
	private void SelectBoost (bool isSelect, BoostLibItem data)
	{
		if (isSelect) {
			startBoosts.Add(data.id);
		} else {
			// List.Remove drops only the first matching id, and an id not in the list is ignored.
			startBoosts.Remove(data.id);
		}
	}
	
	private void UpdateBoosts ()
	{
		foreach (StartLevelBoostItemController boost in boostItems) {
			boost.UpdateBoost ();
		}
	}
}
