// Stand-in for the 2D Toolkit sprite plug-in's sprite-from-texture component: it keeps the texture
// it was given and draws nothing.
using UnityEngine;

public class tk2dSpriteFromTexture : MonoBehaviour
{
	public Texture texture;

	public override string Describe() { return texture != null ? texture.name : null; }
}
