/*
 * Serializable library entry holding a bundle's url, crc and global map id.
 */
using UnityEngine;

[System.Serializable]
public class BundleLibItem : BaseLibItem
{
	[SerializeField]
	public string url;
	
	[SerializeField]
	public string crc;

	[SerializeField]
	public int globalMapID 			= 0;
}
