// Stand-in for the NGUI UI plug-in's widgets and panels (UIWidget, UILabel, UISprite, UITexture,
// UIPanel, UIRoot, UIAnchor, UIScrollView): they keep what they are told and draw nothing. Each
// widget says what it shows for the text picture of the screen.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum AspectRatioSource { Free, BasedOnWidth, BasedOnHeight }

	public int width = 100;
	public int height = 100;
	public int depth;
	public float alpha = 1f;
	public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}
}

public class UILabel : UIWidget
{
	public string text = "";
	public int fontSize = 16;
	public int spacingY;

	/// <summary>The player's own name, when the font cannot draw it, becomes a neutral word.</summary>
	public void CheckYourNameHasNotSupportedSymbols()
	{
		CheckTextHasNotSupportedSymbols("You");
	}

	/// <summary>A friend's name, when the font cannot draw it, becomes a neutral word.</summary>
	public void CheckFriendsNameHasNotSupportedSymbols()
	{
		CheckTextHasNotSupportedSymbols("Your friend");
	}

	/// <summary>
	/// The font draws Latin and Cyrillic letters, digits and punctuation; a text with any other
	/// character (emoji, CJK, ...) is replaced by the given one.
	/// </summary>
	public void CheckTextHasNotSupportedSymbols(string replacement)
	{
		if (text == null) return;
		foreach (char c in text)
		{
			bool drawn = c <= '\u024F' || (c >= '\u0400' && c <= '\u04FF') || (c >= '\u2000' && c <= '\u206F');
			if (!drawn)
			{
				text = replacement;
				return;
			}
		}
	}

	public override string Describe()
	{
		return string.IsNullOrEmpty(text) ? null : text;
	}
}

public class UISprite : UIWidget
{
	public enum AdvancedType { Invisible, Sliced, Tiled }

	public string spriteName;
	public AdvancedType rightType = AdvancedType.Sliced;

	public override string Describe()
	{
		return string.IsNullOrEmpty(spriteName) ? null : spriteName;
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;

	public override string Describe()
	{
		return mainTexture != null ? mainTexture.name : null;
	}
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIRoot : MonoBehaviour
{
	/// <summary>The height of the screen in UI units (NGUI's default fixed height).</summary>
	public int activeHeight = 720;
}

public class UIAnchor : MonoBehaviour
{
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>Back to the start of the content; nothing is ever scrolled here.</summary>
	public void ResetPosition()
	{
	}
}
