/*
 * Takes over the view, gem and clip of a color bomb state without popping any new content.
 */
using UnityEngine;

public class SecondaryColorBombGemViewState : ColorBombGemViewState
{
	//==
	
	//==
	
	public void TransformInFromColorBomb(GemView view, GemData gem, MovieClip mc)
	{
		this.view = view;
		this.gem = gem;
		this.mc = mc;
		SwitchColorBombToSecondaryColorBomb();
	}
	//==
	private void SwitchColorBombToSecondaryColorBomb()
	{

	}
}
