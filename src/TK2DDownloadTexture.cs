using System.Collections;
using UnityEngine;

/// <summary>
/// Downloads the picture at url when enabled and shows it through the tk2d sprite-from-texture
/// on its object.
/// </summary>
public class TK2DDownloadTexture : MonoBehaviour
{
	public string url;

	private void OnEnable()
	{
		if (!string.IsNullOrEmpty(url) && InternetHelper.Available())
			StartCoroutine(Download(url));
	}

	private IEnumerator Download(string address)
	{
		WWW www = new WWW(address);
		yield return www;
		if (string.IsNullOrEmpty(www.error))
			GetComponent<tk2dSpriteFromTexture>().texture = www.texture;
	}
}
