// Stand-in for the NGUI UI plug-in's helpers and layouts (NGUITools, NGUIMath, BetterList,
// UIGrid, UITable) and for the InfiniteListPopulator list add-on built on them. Layouts place
// the active children by their cells or by their widgets' sizes; no rotation is taken into account.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class NGUITools
{
	/// <summary>A copy of the prefab (or a new empty object when there is none) as a child of parent.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject("GameObject");
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>The active components of that type; here at most the first one found.</summary>
	public static T[] FindActive<T>() where T : Component
	{
		T found = Object.FindObjectOfType<T>();
		return found != null ? new T[] { found } : new T[0];
	}

	/// <summary>Destroys the object; a GameObject leaves its parent at once, so layouts stop counting it.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}
}

public static class NGUIMath
{
	/// <summary>
	/// The box, in the transform's local space, around the active and enabled widgets under it
	/// (itself included); each widget is width by height around its position.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo)
	{
		bool any = false;
		Vector3 min = Vector3.zero, max = Vector3.zero;
		Collect(relativeTo, relativeTo, ref any, ref min, ref max);
		if (!any) return new Bounds(Vector3.zero, Vector3.zero);
		return new Bounds((min + max) * 0.5f, max - min);
	}

	private static void Collect(Transform root, Transform t, ref bool any, ref Vector3 min, ref Vector3 max)
	{
		UIWidget w = t.GetComponent<UIWidget>();
		if (w != null && w.enabled)
		{
			Vector3 half = new Vector3(w.width * 0.5f, w.height * 0.5f, 0f);
			foreach (Vector3 corner in new Vector3[] { -half, half })
			{
				Vector3 p = corner;
				for (Transform up = t; up != root && up != null; up = up.parent)
					p = up.localPosition + Vector3.Scale(up.localScale, p);
				if (!any)
				{
					min = max = p;
					any = true;
				}
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
				max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
			}
		}
		foreach (Transform child in t)
			if (child.gameObject.activeSelf) Collect(root, child, ref any, ref min, ref max);
	}
}

public class BetterList<T> : IEnumerable<T>
{
	private readonly List<T> items = new List<T>();

	public int size { get { return items.Count; } }

	public void Add(T item)
	{
		items.Add(item);
	}

	public IEnumerator<T> GetEnumerator()
	{
		return items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return items.GetEnumerator();
	}
}

/// <summary>Active children in rows of maxPerLine cells (one row when 0), left to right, top down.</summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public int maxPerLine;

	public BetterList<Transform> GetChildList()
	{
		BetterList<Transform> list = new BetterList<Transform>();
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf) list.Add(child);
		return list;
	}

	public void AddChild(Transform child)
	{
		child.parent = transform;
		Reposition();
	}

	public void Reposition()
	{
		int i = 0;
		foreach (Transform child in GetChildList())
		{
			int column = maxPerLine > 0 ? i % maxPerLine : i;
			int row = maxPerLine > 0 ? i / maxPerLine : 0;
			child.localPosition = new Vector3(cellWidth * column, -cellHeight * row, child.localPosition.z);
			i++;
		}
	}
}

/// <summary>Active children in one row, each as wide as its widgets, side by side.</summary>
public class UITable : MonoBehaviour
{
	public void Reposition()
	{
		float x = 0f;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(child);
			child.localPosition = new Vector3(x - b.min.x, 0f, child.localPosition.z);
			x += b.size.x;
		}
	}
}

/// <summary>
/// A list of one item per data element, each a copy of the item template stacked under the one
/// before. The template is itemPrefab, else this object's child named "itemPrefab" (kept hidden);
/// each item is sent "Load" with its element.
/// </summary>
public class InfiniteListPopulator : MonoBehaviour
{
	public GameObject itemPrefab;

	private readonly List<GameObject> items = new List<GameObject>();

	public void Load(ArrayList data)
	{
		foreach (GameObject old in items) NGUITools.Destroy(old);
		items.Clear();
		if (itemPrefab == null)
		{
			Transform child = transform.Find("itemPrefab");
			if (child != null) itemPrefab = child.gameObject;
		}
		if (itemPrefab != null && itemPrefab.transform.parent == transform) itemPrefab.SetActive(false);
		float y = 0f;
		foreach (object element in data)
		{
			GameObject item = NGUITools.AddChild(gameObject, itemPrefab);
			item.SetActive(true);
			item.SendMessage("Load", element);
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(item.transform);
			item.transform.localPosition = new Vector3(0f, y - b.max.y, 0f);
			y -= b.size.y;
			items.Add(item);
		}
	}
}
