/*
 * Shows a loading animation. Start takes the loader movie clip from the loading prefab and parents
 * it to this window with zero offset and unit scale. It then opens the window, passing false to
 * Open.
 */
using UnityEngine;

public class LoadingWindowController : WindowController
{
	protected override void Start()
	{
		base.Start();
		
		GameObject loadingPrefab = PrefabHelper.GetPrefab("Loading/loading");
		MovieClipController loadingPrefabMovieClipController = loadingPrefab.GetComponent<MovieClipController>();
		MovieClip loadingMovieClip = loadingPrefabMovieClipController.GetMovieClip ("loader", 1, "Windows");
		loadingMovieClip.transform.parent = transform;
		loadingMovieClip.transform.localPosition = Vector3.zero;
		loadingMovieClip.transform.localScale = Vector3.one;
		Open(false);
	}
}
