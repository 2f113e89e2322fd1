// Stand-in for the Flash movie-clip player's controller (the component on a prefab that holds
// exported clips): GetMovieClip makes a new clip object named after the symbol, with one child
// tk2d sprite of that name, since the game's code reads each clip's size from the sprite in it.
using UnityEngine;

public class MovieClipController : MonoBehaviour
{
	/// <summary>
	/// The other two arguments (1 and "Windows" at the one call) change nothing drawn here.
	/// </summary>
	public MovieClip GetMovieClip(string symbol, int depth, string layerName)
	{
		GameObject clipObject = new GameObject(symbol);
		MovieClip clip = clipObject.AddComponent<MovieClip>();
		GameObject spriteObject = new GameObject("sprite");
		spriteObject.transform.parent = clipObject.transform;
		spriteObject.AddComponent<tk2dSprite>().SetSprite(symbol);
		return clip;
	}
}
