// Stand-in for the Unity engine and UnityScript's Array, not the engine: only what src/, the example
// and the tests call, and a player loop that runs frames. It renders nothing.
using System.Collections;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public class Object
	{
		private bool _destroyed;

		public static void Destroy(Object obj) { obj._destroyed = true; }

		public static implicit operator bool(Object obj) { return obj != null && !obj._destroyed; }
	}

	public class GameObject : Object
	{
		public bool       active     = true;
		public GUITexture guiTexture = new GUITexture();
		public Renderer   renderer   = new Renderer();

		/// Makes the behaviour, ties it to this object and calls its Awake, as the engine does.
		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			var behaviour = new T { gameObject = this };
			PlayerLoop.behaviours.Add(behaviour);
			PlayerLoop.Call(behaviour, "Awake");
			return behaviour;
		}
	}

	public class GUITexture
	{
		public Texture2D texture;
		public Color     color;
		public Rect      pixelInset;
	}

	public class Renderer
	{
		public Material material = new Material();
	}

	public class Material
	{
		private readonly Dictionary<string, Vector2> _offsets = new(), _scales = new();

		public void    SetTextureOffset(string name, Vector2 offset) { _offsets[name] = offset; }
		public void    SetTextureScale(string name, Vector2 scale) { _scales[name] = scale; }
		public Vector2 GetTextureOffset(string name) { return _offsets.GetValueOrDefault(name); }
		public Vector2 GetTextureScale(string name) { return _scales.GetValueOrDefault(name); }
	}

	public class MonoBehaviour : Object
	{
		// Each running coroutine, with the player loop's time from which it may go on.
		internal readonly Dictionary<IEnumerator, double> routines = new();
		internal bool started;

		public GameObject gameObject { get; internal set; }
		public GUITexture guiTexture => gameObject.guiTexture;
		public Renderer   renderer   => gameObject.renderer;

		public static void print(object message) { Console.WriteLine(message); }

		/// Runs the routine up to its next yield and notes when it may go on; the player loop resumes it so.
		public void StartCoroutine(IEnumerator routine)
		{
			if (routine.MoveNext())
				routines[routine] = PlayerLoop.time + (routine.Current is WaitForSeconds wait ? wait.seconds : 0);
			else
				routines.Remove(routine);
		}
	}

	public static class PlayerLoop
	{
		internal static readonly List<MonoBehaviour> behaviours = new();
		internal static double time;

		/// Runs one frame: for each behaviour whose object is active, Start before its first Update,
		/// then Update, then the coroutines that wait for this frame (a yield of null or a WWW waits
		/// for the next frame, a WaitForSeconds until that much time has passed).
		public static void RunFrame(float length)
		{
			Time.deltaTime = length;
			time          += length;
			foreach (var behaviour in behaviours.ToArray())
			{
				if (!behaviour.gameObject || !behaviour.gameObject.active)
					continue;
				var waiting = behaviour.routines.Where(r => r.Value <= time).Select(r => r.Key).ToArray();
				if (!behaviour.started)
				{
					behaviour.started = true;
					Call(behaviour, "Start");
				}
				Call(behaviour, "Update");
				foreach (var routine in waiting)
					behaviour.StartCoroutine(routine);
			}
		}

		/// Calls an engine message by name, as the engine finds it; a Start that returns IEnumerator
		/// runs as a coroutine.
		internal static void Call(MonoBehaviour behaviour, string message)
		{
			if (behaviour.GetType().GetMethod(message)?.Invoke(behaviour, null) is IEnumerator routine)
				behaviour.StartCoroutine(routine);
		}
	}

	public static class Time
	{
		public static float deltaTime;
	}

	public static class Screen
	{
		public static int width, height;
	}

	public static class Application
	{
		public static string dataPath, loadedLevelName;

		public static void LoadLevel(string name) { loadedLevelName = name; }
	}

	public static class Input
	{
		public static Touch[] touches = [];
		public static int     touchCount => touches.Length;

		public static Touch GetTouch(int index) { return touches[index]; }
	}

	public struct Touch
	{
		public TouchPhase phase;
	}

	public enum TouchPhase { Began }

	public enum FilterMode { Bilinear }

	public enum TextureWrapMode { Clamp }

	public record struct Vector2(float x, float y);

	public record struct Color(float r, float g, float b, float a);

	public record struct Rect(float x, float y, float width, float height);

	public class WaitForSeconds
	{
		public readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Texture2D : Object
	{
		public int             width, height;
		public FilterMode      filterMode;
		public TextureWrapMode wrapMode;

		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// Decodes the image through StbImageSharp and takes its size; false for data it can't decode.
		public bool LoadImage(byte[] data)
		{
			try
			{
				var image = StbImageSharp.ImageResult.FromMemory(data);
				(width, height) = (image.Width, image.Height);
				return true;
			}
			catch (InvalidOperationException)
			{
				return false;
			}
		}
	}

	/// Loads at once: "jar:file://APK!/path" reads the entry path of the APK as a zip file, "file://"
	/// a file. A failed load leaves bytes null, text empty and error set.
	public class WWW
	{
		public readonly byte[] bytes;
		public readonly string error;
		public string          text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);

		public WWW(string url)
		{
			ArgumentNullException.ThrowIfNull(url);
			try
			{
				bytes = Load(url);
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}

		private static byte[] Load(string url)
		{
			if (!url.StartsWith("jar:file://"))
				return File.ReadAllBytes(url.Replace("file://", ""));
			var parts = url.Substring("jar:file://".Length).Split("!/", 2);
			using var apk    = ZipFile.OpenRead(parts[0]);
			var       entry  = apk.GetEntry(parts[1]) ?? throw new FileNotFoundException("No entry " + parts[1], parts[0]);
			using var stream = entry.Open();
			var       memory = new MemoryStream();
			stream.CopyTo(memory);
			return memory.ToArray();
		}
	}

	/// Kept in unity3d/prefs under the user's configuration folder, a "key<TAB>value" line each.
	public static class PlayerPrefs
	{
		private static string Location => Path.Combine(Environment.GetFolderPath(
			Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.DoNotVerify), "unity3d", "prefs");

		private static Dictionary<string, string> Read()
		{
			return File.Exists(Location)
				? File.ReadLines(Location).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
				: new();
		}

		public static string GetString(string key, string defaultValue) { return Read().GetValueOrDefault(key, defaultValue); }

		public static void SetString(string key, string value)
		{
			var prefs = Read();
			prefs[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(Location));
			File.WriteAllLines(Location, prefs.Select(p => p.Key + "\t" + p.Value));
		}
	}
}

namespace UnityScript.Lang
{
	public class Array
	{
		private readonly List<object> _items = new();

		public void Push(object item) { _items.Add(item); }

		public System.Array ToBuiltin(Type type)
		{
			var builtin = System.Array.CreateInstance(type, _items.Count);
			((ICollection)_items).CopyTo(builtin, 0);
			return builtin;
		}
	}
}
