/*
 * Parses a level goal from a JSON array and sums its target count, while subclasses override the
 * name properties. IntIntDict and IntIntPair give an int-to-int map that Unity can serialize.
 */
using UnityEngine;

using Newtonsoft.Json.Linq;
using ConditionDict;

[System.Serializable]
public class BaseLevelCondition
{
	/// <summary>
	/// Expects an array shaped [type, value, [[key, count], ...]]. Load is virtual and is called
	/// here, so an override runs before any derived constructor body.
	/// </summary>
	public BaseLevelCondition(JToken source)
	{
		type = (int)source[0];
		value = (int)source[1];

		Load(source);
	}
	
	[SerializeField]
	protected string			collectionLibraryName;

	[SerializeField]
	public int					type					= 0;
	
	[SerializeField]
	public int					value					= 0;
	
	[SerializeField]
	public IntIntDict			counts					= new IntIntDict();
	
	public virtual void Load(JToken source)
	{
		foreach(JToken item in source[2])
		{
			counts.Set((int)item[0], (int)item[1]);
		}
	}
	
	public virtual string localeName
	{
		get
		{
			return string.Empty;
		}
	}
	
	public virtual string hintName
	{
		get
		{
			return "turn";
		}
	}
	
	public virtual string levelTitlePillowName
	{
		get
		{
			return "usual";
		}
	}
	
	public virtual string pillowName
	{
		get
		{
			return string.Empty;
		}
	}
	
	/// <summary>
	/// Adds value only when it is positive, plus every count. For example, [3, 10, [[1, 5], [2,
	/// 7]]] gives 10 + 5 + 7 = 22, while a value of -1 with the same counts gives 12.
	/// </summary>
	public int GetTotalCount()
	{
		int result = 0;
		
		if(value > 0)
			result += value;
		
		foreach(int item in counts.Values)
		{
			result += item;	
		}
		
		return result;
	}
}

namespace ConditionDict {
	[System.Serializable]
	public class IntIntDict: SerializeDictionary<int, int, IntIntPair>
	{
		public void Set(int key, int value)
		{
			this.Set(new IntIntPair(key, value));
		}
	}
	
	[System.Serializable]
	public class IntIntPair: SerializeKeyAndValue<int, int>
	{
		public IntIntPair(int key, int value):base(key, value){}
	}
}
