using UnityEngine;

/// <summary>
/// Loads prefabs from Resources and makes copies of them under a parent.
/// </summary>
public class PrefabHelper
{
	public static GameObject GetPrefab(string path)
	{
		return Resources.Load<GameObject>(path);
	}

	public static GameObject InstantiatePrefab(string path, GameObject parent, bool resetTransform)
	{
		return InstantiatePrefab(GetPrefab(path), parent, resetTransform);
	}

	/// <summary>
	/// The copy keeps the prefab's name; with resetTransform it sits at the parent's origin at scale 1.
	/// </summary>
	public static GameObject InstantiatePrefab(GameObject prefab, GameObject parent, bool resetTransform)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.name = prefab.name;
		if (parent != null)
			go.transform.parent = parent.transform;
		if (resetTransform)
		{
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
		}
		return go;
	}
}
