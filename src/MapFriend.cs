/*
 * Shows a friend on the map by passing the friend's avatar URL to a serialized TK2DDownloadTexture
 * and enabling that component.
 */
using UnityEngine;

public class MapFriend : MonoBehaviour
{
	//==
	[SerializeField] private TK2DDownloadTexture avatar;
	[SerializeField] private tk2dSpriteFromTexture sprite;
	//===========================================================================
	
	//==
	void Start()
	{
	}
	//===========================================================================
	//==
	public void Load(FriendData data)
	{
		avatar.url = data.avatarUrl;
		avatar.enabled = true;
	}
	//===========================================================================
}
