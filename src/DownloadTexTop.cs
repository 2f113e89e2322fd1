using System.Collections;
using UnityEngine;

/// <summary>
/// Puts the picture at url on the UITexture of its object once it is downloaded.
/// </summary>
public class DownloadTexTop : MonoBehaviour
{
	private string _url;

	public string url
	{
		get { return _url; }
		set
		{
			_url = value;
			if (!string.IsNullOrEmpty(value) && InternetHelper.Available() && gameObject.activeInHierarchy)
				StartCoroutine(Download(value));
		}
	}

	private IEnumerator Download(string address)
	{
		WWW www = new WWW(address);
		yield return www;
		// A newer url set meanwhile wins over this one.
		if (string.IsNullOrEmpty(www.error) && address == _url)
			GetComponent<UITexture>().mainTexture = www.texture;
	}
}
