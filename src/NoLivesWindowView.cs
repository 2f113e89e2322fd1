/*
 * Holds one layout's buttons for the controller to subscribe to and sets its three labels: offer
 * text, price and current balance.
 */
using UnityEngine;

public class NoLivesWindowView : MonoBehaviour {

	[SerializeField]
	public GameObject closeBtn;
	[SerializeField]
	public GameObject buyBtn;
	[SerializeField]
	public GameObject socialBtn;

	[SerializeField]
	private UILabel buyLabel;
	[SerializeField]
	private UILabel buyCountLabel;
	[SerializeField]
	private UILabel moneyCountLabel;

	public void SetBuyLabelText(string text) {
		buyLabel.text = text;
	}

	public void SetBuyCountLabelText(string text) {
		buyCountLabel.text = text;
	}

	public void SetMoneyCountLabelText(string text) {
		moneyCountLabel.text = text;
	}
}
