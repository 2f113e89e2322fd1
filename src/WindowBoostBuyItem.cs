/*
 * Shows one boost of an offer as its library sprite and the count of that boost.
 */
using UnityEngine;

public class WindowBoostBuyItem : MonoBehaviour {
	
	[SerializeField]
	private UISprite icon;
	[SerializeField]
	private UILabel label;

	void Start () {
	
	}
	
	public void Load(BoostDropItem boost) {
		icon.spriteName = BoostLibrary.instance.GetItem(boost.libItem).GetSpriteName();
		label.text = boost.count.ToString();
	}
}
