// Stand-in for the 2D Toolkit sprite plug-in's alpha tween: it moves the alpha of the sprites on
// its object and below from "from" to "to" over "duration" seconds of frames.
using UnityEngine;

public class tk2dTweenAlpha : MonoBehaviour
{
	public float from = 1f;
	public float to = 1f;
	public float duration = 1f;

	float elapsed;
	bool playing;

	public void ResetToBeginning()
	{
		elapsed = 0f;
		SetAlpha(from);
	}

	public void PlayForward()
	{
		playing = true;
	}

	void Update()
	{
		if (!playing)
			return;
		elapsed += Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp(elapsed / duration, 0f, 1f) : 1f;
		SetAlpha(Mathf.Lerp(from, to, t));
		if (t >= 1f)
			playing = false;
	}

	void SetAlpha(float alpha)
	{
		foreach (tk2dSprite sprite in GetComponentsInChildren<tk2dSprite>())
		{
			Color c = sprite.color;
			c.a = alpha;
			sprite.color = c;
		}
	}
}
