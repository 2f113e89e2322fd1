/*
 * Holds the extra-moves window's buttons and labels. Each setter writes text or line spacing
 * straight into one label. The buttons are public, so code outside this class can attach click
 * handlers to them.
 */
using UnityEngine;

public class AdditionalMovesWindowView : MonoBehaviour
{
	[SerializeField]
	public GameObject closeBtn;
	[SerializeField]
	public GameObject buyBtn;
	[SerializeField]
	public GameObject socialBtn;

	[SerializeField]
	private UILabel moneyCountLabel;
	[SerializeField]
	private UILabel buyLabel;
	[SerializeField]
	private UILabel buyCountLabel;
	[SerializeField]
	private UILabel descriptionLabel;

	public void SetMoneyCountLabelText(string text)
	{
		moneyCountLabel.text = text;
	}

	public void SetBuyLabelText(string text)
	{
		buyLabel.text = text;
	}

	public void SetBuyCountLabelText(string text)
	{
		buyCountLabel.text = text;
	}

	public void SetDescriptionLabelText(string text)
	{
		descriptionLabel.text = text;
	}

	/// <summary>
	/// Sets the vertical gap between lines of the description label.
	/// </summary>
	public void SetDescriptionLabelSpacing(int space)
	{
		descriptionLabel.spacingY = space;
	}
}
