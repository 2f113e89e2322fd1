// Stand-in for the Unity player's frame loop (not a Unity class): the objects of the scene, the
// lifecycle messages (Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable,
// OnDestroy) called by name as Unity does, coroutines, Invoke, Destroy at the end of the frame,
// Instantiate's deep copy, the wiring of serialized references the editor would have done, and the
// text picture of the screen. The host calls Step() once a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
	/// <summary>Marks an assembly of stand-ins: their fields are not wired from child objects.</summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public class StandInAttribute : Attribute { }

	public static class Engine
	{
		/// <summary>Seconds of game time a frame lasts.</summary>
		public const float FrameStep = 1f / 30f;

		/// <summary>Set by Application.Quit; the host stops then.</summary>
		public static bool quitRequested;

		/// <summary>Exceptions thrown by the game's messages, coroutines and invokes, logged as Unity logs them.</summary>
		public static readonly List<Exception> exceptions = new List<Exception>();

		private static readonly List<GameObject> roots = new List<GameObject>();
		private static readonly List<Component> all = new List<Component>();
		private static readonly List<Coroutine> coroutines = new List<Coroutine>();
		private static readonly List<Invocation> invocations = new List<Invocation>();
		private static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		private static int wireDepth;

		/// <summary>Set while a prefab's components are added; they are wired once all are there.</summary>
		internal static bool deferWiring;

		/// <summary>Field names the prefab being read points at other objects than their namesakes.</summary>
		internal static readonly Dictionary<string, GameObject> aliases = new Dictionary<string, GameObject>();

		/// <summary>Field names the prefab being read leaves unset.</summary>
		internal static readonly HashSet<string> unwired = new HashSet<string>();

		private class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
		}

		internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
		internal static GameObject[] Roots() { return roots.ToArray(); }
		internal static void Register(Component c) { if (!c.gameObject.template) all.Add(c); }
		internal static Component[] Live() { return all.ToArray(); }

		/// <summary>Clears the scene and the clock (for a new start in the same process).</summary>
		public static void Reset()
		{
			roots.Clear();
			all.Clear();
			coroutines.Clear();
			invocations.Clear();
			destroyQueue.Clear();
			exceptions.Clear();
			quitRequested = false;
			Time.Reset();
			Input.Clear();
			PlayerPrefs.Reload();
			Network.Watch();
		}

		private static void StartAll(Component[] components)
		{
			foreach (Component c in components)
			{
				if (c.live && !c.started && c is MonoBehaviour)
				{
					c.started = true;
					Call(c, "Start");
				}
			}
		}

		/// <summary>Runs one frame, once the HTTP requests in flight have been answered.</summary>
		public static void Step()
		{
			Network.Settle();
			Time.Advance(FrameStep);
			Component[] snapshot = Live();
			StartAll(snapshot);
			Broadcast(snapshot, "FixedUpdate");
			Broadcast(snapshot, "Update");
			foreach (Invocation inv in invocations.ToArray())
			{
				if (inv.time > Time.time) continue;
				invocations.Remove(inv);
				if (!inv.owner.destroyed) Call(inv.owner, inv.method);
			}
			Resume(false);
			Broadcast(snapshot, "LateUpdate");
			// Objects made during the frame start before its end, as Unity starts them.
			StartAll(Live());
			Resume(true);
			foreach (KeyValuePair<Object, float> d in destroyQueue.ToArray())
			{
				if (d.Value > Time.time) continue;
				destroyQueue.Remove(d);
				DestroyNow(d.Key);
			}
			Input.EndFrame();
		}

		/// <summary>Runs frames until that many seconds of game time have passed.</summary>
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep));
			for (int i = 0; i < frames && !quitRequested; i++) Step();
		}

		/// <summary>Sends a message to every live component, as Unity sends OnApplicationPause and OnApplicationQuit.</summary>
		public static void SendToAll(string message, object value = null)
		{
			foreach (Component c in Live())
				if (c.live && c is MonoBehaviour) Call(c, message, value);
		}

		private static void Broadcast(Component[] snapshot, string message)
		{
			foreach (Component c in snapshot)
				if (c.live && c.started && !c.destroyed) Call(c, message);
		}

		/// <summary>Calls a method by name, as Unity calls messages: any visibility, with the argument if it takes one.</summary>
		internal static void Call(Component c, string name, object value = null)
		{
			MethodInfo m = Method(c.GetType(), name);
			if (m == null) return;
			try
			{
				object result = m.Invoke(c, m.GetParameters().Length == 1 ? new object[] { value } : null);
				if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			}
			catch (TargetInvocationException e)
			{
				Log(e.InnerException);
			}
		}

		private static MethodInfo Method(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod)
					.OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
			}
			methods[key] = m;
			return m;
		}

		private static void Log(Exception e)
		{
			exceptions.Add(e);
			Console.Error.WriteLine(e);
		}

		/// <summary>
		/// Brings the components of an object (and its children) to the state its activity asks for:
		/// Awake once it is first active, OnEnable/OnDisable as it turns live or not.
		/// </summary>
		internal static void Refresh(GameObject go, bool recurse = true)
		{
			if (go.template || go.destroyed) return;
			bool active = go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				if (active && !c.awoken)
				{
					c.awoken = true;
					Call(c, "Awake");
				}
				bool live = go.activeInHierarchy && !c.destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled);
				if (live == c.live) continue;
				c.live = live;
				Call(c, live ? "OnEnable" : "OnDisable");
				if (!go.activeInHierarchy) StopCoroutines(c);
			}
			if (recurse)
				foreach (Transform child in go.transform) Refresh(child.gameObject);
		}

		internal static void QueueDestroy(Object obj, float time)
		{
			destroyQueue.Add(new KeyValuePair<Object, float>(obj, time));
		}

		private static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				Retire(c);
				c.gameObject.components.Remove(c);
				return;
			}
			Transform parent = go.transform.parent;
			if (parent != null) parent.children.Remove(go.transform);
			else roots.Remove(go);
			DestroyTree(go);
		}

		private static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform) DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToArray()) Retire(c);
			go.destroyed = true;
		}

		private static void Retire(Component c)
		{
			if (c.live) Call(c, "OnDisable");
			if (c.awoken) Call(c, "OnDestroy");
			c.live = false;
			c.destroyed = true;
			all.Remove(c);
			StopCoroutines(c);
			invocations.RemoveAll(i => i.owner == (object)c);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float delay)
		{
			invocations.Add(new Invocation { owner = owner, method = method, time = Time.time + delay });
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(Component owner)
		{
			foreach (Coroutine co in coroutines.Where(x => x.owner == (object)owner).ToArray())
			{
				co.done = true;
				coroutines.Remove(co);
			}
		}

		private static void Resume(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed) continue;
				if ((co.wait is WaitForEndOfFrame) != endOfFrame || !Ready(co)) continue;
				Advance(co);
			}
		}

		private static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w is WaitForSeconds) return Time.time >= co.waitUntil;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is Coroutine) return ((Coroutine)w).done;
			return true;
		}

		private static void Advance(Coroutine co)
		{
			try
			{
				while (co.stack.Count > 0)
				{
					IEnumerator top = co.stack.Peek();
					if (!top.MoveNext())
					{
						co.stack.Pop();
						continue;
					}
					object current = top.Current;
					if (current is IEnumerator)
					{
						co.stack.Push((IEnumerator)current);
						continue;
					}
					co.wait = current;
					if (current is WaitForSeconds) co.waitUntil = Time.time + ((WaitForSeconds)current).seconds;
					return;
				}
			}
			catch (Exception e)
			{
				Log(e);
			}
			co.done = true;
			coroutines.Remove(co);
		}

		/// <summary>
		/// Gives each null public or [SerializeField] field of a GameObject or Component type the
		/// descendant of the same name with that component, else the object or one above it that has
		/// that component, else a new child of that name: the wiring that the Unity editor keeps in a
		/// scene or prefab.
		/// </summary>
		internal static void Wire(Component c)
		{
			if (wireDepth > 8) return;
			wireDepth++;
			try
			{
				for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				{
					if (t.Assembly.IsDefined(typeof(StandInAttribute))) continue;
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						Type ft = f.FieldType;
						if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
						if (IsObjectList(ft))
						{
							WireList(c, f);
							continue;
						}
						// Unity never leaves a serialized array or list null.
						if ((ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))) && f.GetValue(c) == null)
							f.SetValue(c, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
						if (!(ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) || (object)f.GetValue(c) != null || unwired.Contains(f.Name)) continue;
						GameObject child;
						if (!aliases.TryGetValue(f.Name, out child)) child = FindDescendant(c.transform, f.Name);
						// No object of that name: a reference back to the object or one above it that has the component.
						Component above = child == null && ft != typeof(GameObject) ? c.gameObject.GetComponentInParent(ft) : null;
						if (above != null)
						{
							f.SetValue(c, above);
							continue;
						}
						// A field of an abstract type takes a component of a type derived from it, never a new one.
						if (ft.IsAbstract && (child == null || child.GetComponent(ft) == null)) continue;
						if (child == null)
						{
							child = new GameObject(f.Name, c.gameObject.template);
							child.transform.parent = c.transform;
						}
						if (ft == typeof(GameObject)) f.SetValue(c, child);
						else f.SetValue(c, child.GetComponent(ft) ?? child.AddComponent(ft));
					}
				}
			}
			finally
			{
				wireDepth--;
			}
		}

		private static Type ElementType(Type listType)
		{
			return listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments()[0];
		}

		private static bool IsObjectList(Type ft)
		{
			if (!ft.IsArray && !(ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))) return false;
			Type e = ElementType(ft);
			return e == typeof(GameObject) || typeof(Component).IsAssignableFrom(e);
		}

		/// <summary>
		/// A list or array of objects, null or empty, gets the children of the descendant of its name
		/// (their components of the element type), or stays empty, as Unity never leaves one null.
		/// </summary>
		private static void WireList(Component c, FieldInfo f)
		{
			IList current = (IList)f.GetValue(c);
			if (current != null && current.Count > 0) return;
			Type e = ElementType(f.FieldType);
			IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(e));
			GameObject holder = FindDescendant(c.transform, f.Name);
			if (holder != null)
			{
				foreach (Transform child in holder.transform.children)
				{
					object item = e == typeof(GameObject) ? child.gameObject : (object)child.gameObject.GetComponent(e);
					if (item != null) items.Add(item);
				}
			}
			if (f.FieldType.IsArray)
			{
				Array array = Array.CreateInstance(e, items.Count);
				items.CopyTo(array, 0);
				f.SetValue(c, array);
			}
			else f.SetValue(c, items);
		}

		internal static GameObject FindDescendant(Transform root, string name)
		{
			Queue<Transform> queue = new Queue<Transform>(root.children);
			while (queue.Count > 0)
			{
				Transform t = queue.Dequeue();
				if (t.gameObject.name == name) return t.gameObject;
				foreach (Transform child in t.children) queue.Enqueue(child);
			}
			return null;
		}

		/// <summary>Instantiate: a deep copy of the object's hierarchy, references inside it pointed at the copy.</summary>
		internal static Object Clone(Object original)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			foreach (Object o in map.Values)
			{
				GameObject go = o as GameObject;
				if (go == null) continue;
				go.template = false;
				foreach (Component c in go.components) all.Add(c);
			}
			roots.Add(copy);
			Refresh(copy);
			return map[original];
		}

		private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name, true);
			go.tag = source.tag;
			go.layer = source.layer;
			if (!source.activeSelf) go.SetActive(false);
			Transform t = go.transform;
			t.localPosition = source.transform.localPosition;
			t.localScale = source.transform.localScale;
			t.localRotation = source.transform.localRotation;
			if (parent != null) t.parent = parent;
			map[source] = go;
			map[source.transform] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component copy = c.Copy();
				copy.gameObject = go;
				copy.awoken = copy.started = copy.live = false;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform) CloneTree(child.gameObject, t, map);
			return go;
		}

		/// <summary>
		/// Serialized fields (public or [SerializeField]) keep the original's values, with references
		/// into the copied hierarchy re-pointed and lists copied; other reference fields start anew, as
		/// Unity's copy leaves them to their initializers.
		/// </summary>
		private static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
		{
			object fresh = null;
			for (Type t = source.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(source);
					if (value == null || f.FieldType.IsValueType || value is string) continue;
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !(value is Delegate))
						f.SetValue(copy, Remap(value, map));
					else if (!(value is Object))
					{
						if (fresh == null) fresh = Activator.CreateInstance(t == source.GetType() ? t : source.GetType(), true);
						f.SetValue(copy, f.GetValue(fresh));
					}
				}
			}
		}

		private static object Remap(object value, Dictionary<Object, Object> map)
		{
			Object o = value as Object;
			if (o != null) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(item == null ? null : Remap(item, map));
				return copy;
			}
			return value;
		}

		/// <summary>
		/// The text picture of the screen: each active object with its path and position, and what
		/// its components show.
		/// </summary>
		public static string Picture()
		{
			StringBuilder sb = new StringBuilder();
			foreach (GameObject root in Roots()) Draw(root, "", sb);
			return sb.ToString();
		}

		private static void Draw(GameObject go, string path, StringBuilder sb)
		{
			if (!go.activeSelf || go.destroyed) return;
			path = path.Length == 0 ? go.name : path + "/" + go.name;
			Vector3 p = go.transform.position;
			sb.Append(path).Append(" (").Append(Math.Round(p.x)).Append(", ").Append(Math.Round(p.y)).Append(')');
			foreach (Component c in go.components)
			{
				if (c.destroyed || (c is Behaviour && !((Behaviour)c).enabled)) continue;
				string shown = c.Describe();
				if (shown != null) sb.Append(" [").Append(c.GetType().Name).Append(": ").Append(shown).Append(']');
			}
			sb.AppendLine();
			foreach (Transform child in go.transform) Draw(child.gameObject, path, sb);
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal MonoBehaviour owner;
		internal object wait;
		internal float waitUntil;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
