// Stand-in for the 2D Toolkit sprite plug-in's sprite definition: no art is loaded, so every
// sprite is taken as 160 by 160 pixels (the gem size the board code's comments use), anchored
// at its upper-left corner.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public const float Size = 160f;

	public Bounds GetBounds()
	{
		return new Bounds(new Vector3(Size * 0.5f, -Size * 0.5f, 0f), new Vector3(Size, Size, 0f));
	}
}
