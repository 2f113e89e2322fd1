using UnityEngine;

/// <summary>
/// A number drawn with one digit sprite per figure, optionally centred on the object.
/// </summary>
public class ImageDigit : MonoBehaviour
{
	const int DIGIT_WIDTH = 20;

	public void Load(int value, bool centered)
	{
		string digits = value.ToString();
		float x = centered ? -(digits.Length - 1) * DIGIT_WIDTH * 0.5f : 0;
		for (int i = 0; i < digits.Length; i++)
		{
			UISprite digit = NGUITools.AddChild(gameObject, null).AddComponent<UISprite>();
			digit.spriteName = "score_" + digits[i];
			digit.width = DIGIT_WIDTH;
			digit.transform.localPosition = new Vector3(x + i * DIGIT_WIDTH, 0, 0);
		}
	}
}
