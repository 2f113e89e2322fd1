/*
 * Reads partner offers from a JSON list into IntegrationLibItems and passes them to the base Init;
 * GetItem looks one up by id.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;

[System.Serializable]
public class IntegrationLibrary : BaseLibrary
{
	public const int BELVEMEX_ID = 1;

	public static IntegrationLibrary instance;

	[SerializeField]
	public List<IntegrationLibItem> items = new List<IntegrationLibItem>();

	public IntegrationLibrary(JToken source)
	{
		// An entry without an id or day-like int field throws on the int cast in
		// IntegrationLibItem's constructor, stopping the whole library load.
		foreach (JToken item in source)
			items.Add(new IntegrationLibItem(item));
		Init();
	}

	public override void Init()
	{
		Init(items);
	}

	public IntegrationLibItem GetItem(int id)
	{
		return GetBaseItem(id) as IntegrationLibItem;
	}
}
