// Stand-in for Unity's Resources (prefab descriptions read from src/Resources, blank textures and
// sounds in place of art), AudioSource (keeps what it plays) and WWW/WWWForm (real HTTP to the
// address given).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>A blank picture: art is not shipped, the name says which one it stands for.</summary>
	public class Texture : Object
	{
		public int width = 1, height = 1;
	}

	/// <summary>A silent clip: sounds are not shipped, the name says which one it stands for.</summary>
	public class AudioClip : Object { }

	/// <summary>Plays nothing aloud; the picture of the screen shows what it plays.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool mute;

		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }

		public override string Describe() { return isPlaying && !mute ? clip.name + (loop ? " (loop)" : "") : null; }
	}

	/// <summary>A text file of the Resources folder (.json or .txt).</summary>
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public static class Resources
	{
		private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

		/// <summary>The Resources folder: the GAME_RESOURCES setting, or the one beside the program.</summary>
		public static string Root
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("GAME_RESOURCES");
				return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Resources") : dir;
			}
		}

		public static T Load<T>(string path) where T : Object
		{
			if (typeof(T) == typeof(GameObject)) return LoadPrefab(path) as T;
			if (typeof(T) == typeof(Texture)) return new Texture { name = Path.GetFileName(path) } as T;
			if (typeof(T) == typeof(AudioClip)) return new AudioClip { name = Path.GetFileName(path) } as T;
			if (typeof(T) == typeof(TextAsset))
			{
				foreach (string ext in new[] { ".json", ".txt" })
					if (File.Exists(Path.Combine(Root, path + ext)))
						return new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(Path.Combine(Root, path + ext)) } as T;
			}
			return null;
		}

		/// <summary>
		/// The prefab at Resources/&lt;path&gt;.prefab as an inactive template that Instantiate copies. Each line
		/// of the description is "child/path: TypeA, TypeB" (an empty path is the root); a leading "-"
		/// leaves the object inactive and " #Tag" after the path tags it. "name: null" leaves the fields of
		/// that name unset, as the editor leaves a reference the code fills itself; "name = child/path"
		/// gives the fields of that name the object at that path; "-Type" adds a component switched off;
		/// "Type(field=value; ...)" sets that component's fields (SetValues). No description: a blank object.
		/// </summary>
		private static GameObject LoadPrefab(string path)
		{
			GameObject root;
			if (prefabs.TryGetValue(path, out root)) return root;
			root = new GameObject(Path.GetFileName(path), true);
			prefabs[path] = root;
			string file = Path.Combine(Root, path + ".prefab");
			if (!File.Exists(file)) return root;
			List<KeyValuePair<GameObject, string>> parts = new List<KeyValuePair<GameObject, string>>();
			List<KeyValuePair<string, string>> aliases = new List<KeyValuePair<string, string>>();
			foreach (string raw in File.ReadAllLines(file))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("//")) continue;
				int colon = line.IndexOf(':');
				int equals = line.IndexOf('=');
				if (colon < 0 && equals > 0)
				{
					aliases.Add(new KeyValuePair<string, string>(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim()));
					continue;
				}
				string left = colon < 0 ? line : line.Substring(0, colon).Trim();
				if (line.Substring(colon + 1).Trim() == "null")
				{
					Engine.unwired.Add(left);
					continue;
				}
				bool inactive = left.StartsWith("-");
				left = left.TrimStart('-').Trim();
				string tag = null;
				int hash = left.IndexOf('#');
				if (hash >= 0)
				{
					tag = left.Substring(hash + 1).Trim();
					left = left.Substring(0, hash).Trim();
				}
				GameObject go = left.Length == 0 ? root : Child(root, left);
				if (inactive) go.SetActive(false);
				if (tag != null) go.tag = tag;
				if (colon >= 0) parts.Add(new KeyValuePair<GameObject, string>(go, line.Substring(colon + 1)));
			}
			foreach (KeyValuePair<string, string> alias in aliases)
				Engine.aliases[alias.Key] = Child(root, alias.Value);
			try
			{
				AddComponents(parts, root);
			}
			finally
			{
				Engine.unwired.Clear();
				Engine.aliases.Clear();
			}
			return root;
		}

		/// <summary>All the components first, then the wiring, as the editor wires objects that all exist.</summary>
		private static void AddComponents(List<KeyValuePair<GameObject, string>> parts, GameObject root)
		{
			List<Component> added = new List<Component>();
			Engine.deferWiring = true;
			try
			{
				foreach (KeyValuePair<GameObject, string> part in parts)
				{
					foreach (string name in part.Value.Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
					{
						string[] spec = name.TrimStart('-').TrimEnd(')').Split('(');
						Type type = FindType(spec[0].Trim());
						if (part.Key.components.Any(c => c.GetType() == type)) continue;
						Component c = part.Key.AddComponent(type);
						if (name.StartsWith("-")) ((Behaviour)c).enabled = false;
						if (spec.Length > 1) SetValues(c, spec[1], root);
						added.Add(c);
					}
				}
			}
			finally
			{
				Engine.deferWiring = false;
			}
			foreach (Component c in added)
				if (c is MonoBehaviour) Engine.Wire(c);
		}

		/// <summary>
		/// "field=value; ..." after a type: the numbers, flags, texts and objects (by path from the root)
		/// that the editor keeps in a component, e.g. a button wired to a method by name.
		/// </summary>
		private static void SetValues(Component c, string values, GameObject root)
		{
			foreach (string pair in values.Split(';'))
			{
				string name = pair.Substring(0, pair.IndexOf('=')).Trim(), value = pair.Substring(pair.IndexOf('=') + 1).Trim();
				System.Reflection.FieldInfo f = null;
				for (Type t = c.GetType(); f == null; t = t.BaseType)
					f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
				f.SetValue(c, f.FieldType == typeof(GameObject) ? Child(root, value) : Convert.ChangeType(value, f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
			}
		}

		private static GameObject Child(GameObject root, string path)
		{
			Transform t = root.transform;
			foreach (string name in path.Split('/'))
			{
				Transform next = t.Find(name);
				if (next == null)
				{
					next = new GameObject(name, true).transform;
					next.parent = t;
				}
				t = next;
			}
			return t.gameObject;
		}

		private static Type FindType(string name)
		{
			// The player loads all the program's assemblies, as Unity loads every script assembly.
			foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				System.Reflection.Assembly a;
				try { a = System.Reflection.Assembly.LoadFrom(dll); }
				catch (BadImageFormatException) { continue; }
				Type type = a.GetType(name);
				if (type != null && typeof(Component).IsAssignableFrom(type)) return type;
			}
			throw new ArgumentException("No component type " + name);
		}
	}

	public sealed class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	/// <summary>
	/// A GET, or a form POST, sent at once (with the network off it fails at once); a coroutine that
	/// yields it resumes when it is done.
	/// </summary>
	public sealed class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		private readonly Task task;

		public string url { get; private set; }
		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }

		/// <summary>The downloaded picture: a blank one named by its address, as art is not shown.</summary>
		public Texture texture { get { return new Texture { name = url }; } }

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			Network.Started();
			task = Send(form == null ? null : new FormUrlEncodedContent(form.fields));
		}

		private async Task Send(HttpContent content)
		{
			try
			{
				if (Network.Off) throw new HttpRequestException("No connection: the network is off");
				HttpResponseMessage response = content == null ? await client.GetAsync(url) : await client.PostAsync(url, content);
				text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				text = "";
				error = e.Message;
			}
			Network.Ended();
		}

		public void Dispose() { }
	}
}
