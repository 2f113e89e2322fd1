// Stand-in for the 2D Toolkit sprite plug-in's sprite: it keeps the sprite name, colour and
// scale it is given and draws nothing. The screen picture shows the sprite name.
using System.Globalization;
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	string spriteName;
	tk2dSpriteDefinition definition = new tk2dSpriteDefinition();
	tk2dSpriteCollectionData collection;

	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public tk2dSpriteCollectionData Collection
	{
		get { return collection; }
	}

	/// <summary>
	/// The sprite shown; every sprite has the same plain size here.
	/// </summary>
	public tk2dSpriteDefinition CurrentSprite
	{
		get { return definition; }
	}

	public void SetSprite(string name)
	{
		spriteName = name;
	}

	/// <summary>
	/// One unit a pixel here, so pixel-perfect is a scale of one.
	/// </summary>
	public void MakePixelPerfect()
	{
		scale = Vector3.one;
	}

	/// <summary>
	/// The sprite's bounds in its object's space: its size times its scale.
	/// </summary>
	public Bounds GetBounds()
	{
		Bounds b = definition.GetBounds();
		return new Bounds(new Vector3(b.center.x * scale.x, b.center.y * scale.y, b.center.z * scale.z),
			new Vector3(b.size.x * scale.x, b.size.y * scale.y, b.size.z * scale.z));
	}

	public override string Describe()
	{
		string text = spriteName ?? gameObject.name;
		if (color.a < 1f)
			text += " alpha " + color.a.ToString("0.##", CultureInfo.InvariantCulture);
		return text;
	}
}
