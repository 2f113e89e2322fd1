/*
 * Shows the player's money balance for the MONEY currency, read once in Start. Nothing in this
 * class refreshes the label after that.
 */
using UnityEngine;

public class MoneyCountController : MonoBehaviour
{
	[SerializeField]
	private UILabel moneyCount;

	private void Start()
	{
		RefreshMoneyCountLabel();
	}

	private void RefreshMoneyCountLabel()
	{
		CurrencyLibItem money = CurrencyLibrary.instance.GetItem(CurrencyType.MONEY);
		int moneyCount = UserData.instance.money.GetCount(money);
		this.moneyCount.text = moneyCount.ToString();
	}
}
