/*
 * Picks the view state class for a gem by comparing its libItem by reference against each special
 * item in GemLibrary. If none of those match, it checks whether the item's id is in the guidable
 * list.
 */
using UnityEngine;
using System;

public class GemViewStateFactory
{
	//===========================================================================
	public static BaseGemViewState CreateState(GemData gem)
	{
		GemLibrary library = GemLibrary.instance;
		if (gem.libItem == library.simpleItem)
			return new SimpleGemViewState();
		if (gem.libItem == library.lineItem)
			return new LineGemViewState();
		if (gem.libItem == library.bombItem)
			return new BombGemViewState();
		if (gem.libItem == library.colorBombItem)
			return new ColorBombGemViewState();
		if (gem.libItem == library.clewItem)
			return new ClewGemViewState();
		if (gem.libItem == library.birdItem)
			return new BirdGemViewState();
		if (gem.libItem == library.timerBombItem)
			return new TimerBombViewState();
		if (gem.libItem == library.coinItem)
			return new CoinGemViewState();
		if (gem.libItem == library.movableGarbage)
            return new MovableGarbageGemViewState();
        if (gem.libItem == library.antilineGarbage)
            return new AntilineGarbageGemViewState();

		if (library.guidableGemList.Contains(gem.libItem.id))
			return new GuidableGemViewState();

		// Any other item gives null, and the caller receives no state object.
		return null;
	}
}
