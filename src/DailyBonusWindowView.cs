/*
 * Fills one orientation's five daily bonus tiles, putting day i in tile i-1, so the serialized
 * list must hold at least five items; for system languages other than English, the cloud label's
 * line spacing is set to zero.
 */
using System.Collections.Generic;

using UnityEngine;

public class DailyBonusWindowView : MonoBehaviour
{
	[SerializeField]
	private List<DailyBonusItemController> bonusItemsList;
	[SerializeField]
	private UILabel cloud;

	private void Start()
	{
		if (Main.GetApplicationSystemLanguage() != "en")
		{
			cloud.spacingY = 0;
		}
	}

	public void SetBonusItems()
	{
		for (int i = 1; i <= 5; i++)
		{
			bonusItemsList[i - 1].SetAllDataByDay(i);
		}
	}
}
