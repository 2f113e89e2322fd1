/*
 * Keeps library entries in a dictionary keyed by id: subclasses fill it once through Init from
 * their item list, then look items up by id.
 */
using System.Collections.Generic;

[System.Serializable]
public abstract class BaseLibrary
{
	protected Dictionary<int, BaseLibItem> itemsDict = new Dictionary<int, BaseLibItem>();

	protected void Init<T>(List<T> itemsList)
	{
		foreach ( T item in itemsList )
		{
			BaseLibItem baseItem = item as BaseLibItem;
			// Add throws on a repeated id, so ids must be unique and Init must run only once per
			// library.
			itemsDict.Add(baseItem.id, baseItem);
		}
	}
	
	protected BaseLibItem GetBaseItem(int id)
	{
		if(itemsDict.ContainsKey(id))
			return itemsDict[id];
		return null;
	}
	
	public abstract void Init();
}
