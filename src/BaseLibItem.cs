/*
 * Serializable base of library entries; the id is the key its library looks it up by.
 */
using UnityEngine;

[System.Serializable]
public abstract class BaseLibItem
{
	[SerializeField]
	public string title;
	
	[SerializeField]
	public int id = 0;
}
