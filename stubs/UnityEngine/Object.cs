// Stand-in for Unity's object model: Object (with Unity's "destroyed equals null"), GameObject and
// its Transform hierarchy, Component, Behaviour, MonoBehaviour and Collider. The frame loop that
// drives them is Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Each GameObject keeps its Transform as its first component and, unless it is a prefab
	/// template, is listed among the engine's roots while it has no parent. Changes of parent,
	/// activity, components and enabled state are reported to Engine.Refresh. Find and the tag
	/// lookups walk depth-first from the roots and skip inactive objects.
	/// </summary>
	public class Object
	{
		public virtual string name { get; set; }

		internal bool destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		/// <summary>Destroys at the end of the frame, or once the delay in seconds has passed.</summary>
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj != null) Engine.QueueDestroy(obj, Time.time + t);
		}

		/// <summary>
		/// This stub's DontDestroyOnLoad does nothing, whereas Unity keeps the object through a
		/// scene load.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static Object Instantiate(Object original) { return Engine.Clone(original); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Engine.Clone(original);
			Transform t = copy is GameObject ? ((GameObject)copy).transform : ((Component)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original); }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Component c in Engine.Live())
				if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) return c;
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool template;
		private bool active = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Engine.AddRoot(this);
		}

		internal GameObject(string name, bool template)
		{
			this.name = name;
			this.template = template;
			AddComponent<Transform>();
			if (!template) Engine.AddRoot(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.active) return false;
				return true;
			}
		}

		/// <summary>The object's collider; a button always has one, so it is made when first asked for.</summary>
		public Collider collider { get { return GetComponent<Collider>() ?? AddComponent<Collider>(); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.Refresh(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is MonoBehaviour && !Engine.deferWiring) Engine.Wire(c);
			Engine.Register(c);
			Engine.Refresh(this, false);
			return c;
		}

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public T GetComponentInChildren<T>() where T : class { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) where T : class
		{
			if (!includeInactive && !activeInHierarchy) return null;
			T own = GetComponent<T>();
			if (own != null) return own;
			foreach (Transform child in transform)
			{
				T found = child.gameObject.GetComponentInChildren<T>(includeInactive);
				if (found != null) return found;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class
		{
			List<T> list = new List<T>();
			Collect(list, includeInactive);
			return list.ToArray();
		}

		private void Collect<T>(List<T> list, bool includeInactive) where T : class
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in components)
				if (c is T && !c.destroyed) list.Add(c as T);
			foreach (Transform child in transform)
				child.gameObject.Collect(list, includeInactive);
		}

		public T GetComponentInParent<T>() where T : class { return GetComponentInParent(typeof(T)) as T; }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component found = t.gameObject.GetComponent(type);
				if (found != null) return found;
			}
			return null;
		}

		/// <summary>Calls the method of that name on every component of the object that has one.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (Component c in components.ToArray())
				if (!c.destroyed) Engine.Call(c, methodName, value);
		}

		/// <summary>The active object of that name, or at that path from a root object.</summary>
		public static GameObject Find(string name)
		{
			foreach (GameObject root in Engine.Roots())
			{
				if (!root.active) continue;
				if (name.Contains("/"))
				{
					string path = name.TrimStart('/');
					int slash = path.IndexOf('/');
					if (root.name != path.Substring(0, slash)) continue;
					Transform t = root.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				else
				{
					GameObject found = FindActive(root, go => go.name == name);
					if (found != null) return found;
				}
			}
			return null;
		}

		/// <summary>
		/// A tag that is not defined gives null here, and an empty array from
		/// FindGameObjectsWithTag, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject root in Engine.Roots())
			{
				GameObject found = FindActive(root, go => go.tag == tag);
				if (found != null) return found;
			}
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in Engine.Roots())
				FindAll(root, tag, list);
			return list.ToArray();
		}

		private static GameObject FindActive(GameObject go, Predicate<GameObject> match)
		{
			if (!go.active) return null;
			if (match(go)) return go;
			foreach (Transform child in go.transform)
			{
				GameObject found = FindActive(child.gameObject, match);
				if (found != null) return found;
			}
			return null;
		}

		private static void FindAll(GameObject go, string tag, List<GameObject> list)
		{
			if (!go.active) return;
			if (go.tag == tag) list.Add(go);
			foreach (Transform child in go.transform)
				FindAll(child.gameObject, tag, list);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		internal bool awoken, started, live;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Collider collider { get { return gameObject.collider; } }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() where T : class { return gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) where T : class { return gameObject.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : class { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() where T : class { return gameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }

		/// <summary>What the component shows in the text picture of the screen (the renderer's stand-in), or null.</summary>
		public virtual string Describe() { return null; }

		internal Component Copy() { return (Component)MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		private bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				Engine.Refresh(gameObject, false);
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the routine at once up to its first yield; the frame loop resumes it.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }

		/// <summary>Calls the method of that name after the delay in seconds.</summary>
		public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time); }
	}

	public class Transform : Component, IEnumerable
	{
		private Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				if (parentTransform == value) return;
				if (parentTransform != null) parentTransform.children.Remove(this);
				else Engine.RemoveRoot(gameObject);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				else if (!gameObject.template) Engine.AddRoot(gameObject);
				Engine.Refresh(gameObject);
			}
		}

		/// <summary>The world position: the parents' positions and scales applied (rotation is not).</summary>
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		/// <summary>
		/// Here rotation is just the local rotation, with the parents' rotations not applied, while
		/// Unity gives the world rotation.
		/// </summary>
		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

		public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, d = p - position;
			return new Vector3(s.x != 0f ? d.x / s.x : 0f, s.y != 0f ? d.y / s.y : 0f, s.z != 0f ? d.z / s.z : 0f);
		}

		public void Rotate(Vector3 eulerAngles) { Rotate(eulerAngles.x, eulerAngles.y, eulerAngles.z); }

		public void Rotate(float xAngle, float yAngle, float zAngle)
		{
			// Only the z angle is used here: xAngle and yAngle are ignored and the result keeps no
			// x or y rotation, unlike Unity, which rotates about all three axes.
			localRotation = Quaternion.Euler(0f, 0f, localRotation.eulerAngles.z + zAngle);
		}

		/// <summary>Moves by the offset in the object's own axes (its rotation is not applied).</summary>
		public void Translate(float x, float y, float z) { localPosition += new Vector3(x, y, z); }

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/// <summary>The descendant at the path of child names ("a/b/c"), or null.</summary>
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in t.children)
					if (child.gameObject.name == part && !child.destroyed) { next = child; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public Transform FindChild(string path) { return Find(path); }
	}
}
