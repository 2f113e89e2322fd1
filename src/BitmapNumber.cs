using UnityEngine;

/// <summary>
/// A number drawn with one digit sprite per figure, left to right; spacing is added between the
/// digits (negative draws them closer).
/// </summary>
public class BitmapNumber : MonoBehaviour
{
	const int DIGIT_WIDTH = 40;

	public int value;
	public int spacing;

	public void Render()
	{
		foreach (Transform child in transform)
			Destroy(child.gameObject);
		string digits = value.ToString();
		for (int i = 0; i < digits.Length; i++)
		{
			UISprite digit = NGUITools.AddChild(gameObject, null).AddComponent<UISprite>();
			digit.name = "digit" + i;
			digit.spriteName = "digit_" + digits[i];
			digit.width = DIGIT_WIDTH;
			digit.transform.localPosition = new Vector3(i * (DIGIT_WIDTH + spacing), 0, 0);
		}
	}
}
