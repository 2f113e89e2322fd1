using System;
using UnityEngine;

public class PlayPanel : MonoBehaviour
{
	public const float CELL_WIDTH = 64f;
	public const float CELL_HEIGHT = 64f;

	public static PlayPanel instance
	{
		get;
		private set;
	}

	public Action onHitCell;

	public Action onWhipChooseCell;

	public void Pause()
	{
		throw new NotImplementedException();
	}

	public void Resume()
	{
		throw new NotImplementedException();
	}
}
