// Stand-in for the Unity engine's player loop: Awake/OnEnable/Start/Update/LateUpdate/OnGUI,
// coroutines, Invoke, Destroy at the end of the frame and scene loading. The host drives it one
// frame at a time with Engine.Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class PendingInvoke { public MonoBehaviour owner; public string method; public float time; }

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static bool building;
		internal static int frameCount, pendingScene = -1;
		static bool firstFrameOfScene;

		/// <summary>Builds scene i: set by the host, which plays the part of the scene files.</summary>
		public static Action<int> SceneBuilder;
		/// <summary>Where everything a player would see or hear is written.</summary>
		public static Action<string> Output = Console.WriteLine;

		public static void Print(string kind, string text) { Output("[" + kind + "] " + text); }

		/// <summary>Clears every object and timer, as a new start of the player would.</summary>
		public static void Reset()
		{
			foreach(GameObject root in objects.Where(g => g.transform.parent == null && !g.destroyed).ToArray()) DestroyNow(root);
			objects.Clear(); destroyQueue.Clear(); coroutines.Clear(); invokes.Clear();
			frameCount = 0; pendingScene = -1;
			Time.time = Time.timeSinceLevelLoad = 0;
			Application.targetFrameRate = -1;
			Input.Clear();
			PlayerPrefs.Forget();
			EventSystems.EventSystem.current.SetSelectedGameObject(null);
		}

		public static void LoadFirstScene() { LoadScene(0); }

		static void LoadScene(int index)
		{
			foreach(GameObject root in objects.Where(g => g.transform.parent == null && !g.isAsset && !g.dontDestroyOnLoad && !g.destroyed).ToArray())
				DestroyNow(root);
			objects.RemoveAll(g => g.destroyed);
			SceneManagement.SceneManager.activeScene = index;
			Print("scene", "loaded scene " + index);
			building = true;
			var before = new HashSet<GameObject>(objects);
			try { SceneBuilder(index); }
			finally { building = false; }
			foreach(GameObject root in objects.Where(g => !before.Contains(g) && g.transform.parent == null && !g.isAsset).ToArray())
				if(root.activeSelf) Activate(root);
			Time.timeSinceLevelLoad = 0;
			firstFrameOfScene = true;
			ProcessDestroyQueue();
		}

		public static void Frame()
		{
			if(frameCount > 0)
			{
				// Time advances by a fixed deltaTime each frame, 1/60 s unless targetFrameRate is
				// set, rather than by the real elapsed time Unity measures.
				Time.time += Time.deltaTime;
				if(!firstFrameOfScene) Time.timeSinceLevelLoad += Time.deltaTime;
			}
			firstFrameOfScene = false;
			frameCount++;

			List<MonoBehaviour> toStart;
			while((toStart = Behaviours().Where(b => !b.started).ToList()).Count > 0)
				foreach(MonoBehaviour b in toStart)
					if(!b.started && Running(b)) { b.started = true; Call(b, "Start"); }

			foreach(PendingInvoke invoke in invokes.Where(i => i.time <= Time.time + 1e-5f).ToList())
			{
				invokes.Remove(invoke);
				if(invoke.owner != null) Call(invoke.owner, invoke.method);
			}
			CallStarted("Update");
			foreach(Coroutine c in coroutines.ToList())
				if(c.owner != null && coroutines.Contains(c) && frameCount >= c.resumeFrame && Time.time >= c.resumeTime - 1e-5f) Step(c);
			CallStarted("LateUpdate");
			GUI.labels.Clear();
			CallStarted("OnGUI");
			Input.EndFrame();

			ProcessDestroyQueue();
			if(pendingScene >= 0)
			{
				int index = pendingScene;
				pendingScene = -1;
				LoadScene(index);
			}
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			return objects.Where(g => !g.destroyed && !g.isAsset && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(Running);
		}
		/// <summary>Sends a message to every started script, skipping one that an earlier script
		/// of the same pass disabled or destroyed.</summary>
		static void CallStarted(string message)
		{
			foreach(MonoBehaviour b in Behaviours().Where(b => b.started).ToList()) if(Running(b)) Call(b, message);
		}
		static bool Running(MonoBehaviour b) { return !b.destroyed && b.enabled && b.awakened && b.gameObject.activeInHierarchy; }

		internal static void Activate(GameObject root)
		{
			foreach(GameObject g in root.Tree().ToList())
			{
				foreach(Behaviour b in g.components.OfType<Behaviour>().ToList())
				{
					if(!g.activeInHierarchy || g.destroyed) break;
					if(!b.awakened) { b.awakened = true; Call(b, "Awake"); }
					if(b.enabled && !b.enableCalled && g.activeInHierarchy) Enable(b);
				}
			}
		}

		internal static void Deactivate(GameObject root)
		{
			foreach(GameObject g in root.Tree().Where(g => g.activeInHierarchy).ToList())
				foreach(Behaviour b in g.components.OfType<Behaviour>().Where(b => b.enableCalled).ToList())
				{
					Disable(b);
					coroutines.RemoveAll(c => c.owner == b);
				}
		}

		internal static void Enable(Behaviour b) { b.enableCalled = true; Call(b, "OnEnable"); }
		internal static void Disable(Behaviour b) { b.enableCalled = false; Call(b, "OnDisable"); }

		internal static void ProcessDestroyQueue()
		{
			while(destroyQueue.Count > 0)
			{
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if(obj.destroyed) continue;
				var go = obj as GameObject;
				if(go != null) DestroyNow(go);
				else if(!(obj is Component)) obj.destroyed = true; // an asset, such as a texture
				else
				{
					var component = (Component)obj;
					var b = component as Behaviour;
					if(b != null && b.enableCalled) Disable(b);
					component.destroyed = true;
					component.gameObject.components.Remove(component);
				}
			}
			objects.RemoveAll(g => g.destroyed);
		}

		/// <summary>
		/// No OnDestroy message is sent here or in ProcessDestroyQueue, while Unity sends OnDestroy
		/// to each script of a destroyed object; only OnDisable reaches them.
		/// </summary>
		static void DestroyNow(GameObject go)
		{
			Deactivate(go);
			foreach(GameObject g in go.Tree().ToList())
			{
				g.destroyed = true;
				foreach(Component c in g.components) c.destroyed = true;
			}
			if(go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			coroutines.RemoveAll(c => c.owner == null);
			invokes.RemoveAll(i => i.owner == null);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var coroutine = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch(Exception e) { Print("exception", e.ToString()); more = false; }
			if(!more) { coroutines.Remove(c); return; }
			// Only WaitForSeconds is read; any other yielded value, such as another Coroutine,
			// just resumes the next frame, whereas Unity waits for a yielded Coroutine to finish.
			var wait = c.routine.Current as WaitForSeconds;
			c.resumeFrame = frameCount + 1;
			c.resumeTime = wait == null ? 0 : Time.time + wait.seconds;
		}

		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		/// <summary>Calls a message method (Awake, Update, an Invoke target...) if the script has
		/// one. An exception is printed and the game goes on, as Unity logs it.</summary>
		internal static void Call(Component target, string methodName, object argument = null)
		{
			string key = target.GetType().FullName + "." + methodName;
			MethodInfo method;
			if(!methods.TryGetValue(key, out method))
			{
				for(Type t = target.GetType(); t != null && method == null; t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
				methods[key] = method;
			}
			if(method == null) return;
			// A message method that returns IEnumerator, such as an IEnumerator Start, is only
			// invoked here and its body never runs, whereas Unity runs it as a coroutine.
			try { method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument }); }
			catch(TargetInvocationException e) { Print("exception", e.InnerException.ToString()); }
		}

		/// <summary>After Instantiate: references to parts of the original tree point at the
		/// clone's own parts; lists and arrays are copied.</summary>
		internal static void RemapFields(Component component, Dictionary<object, object> map)
		{
			for(Type t = component.GetType(); t != typeof(Component); t = t.BaseType)
				foreach(FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(component);
					if(value == null || field.Name.Contains("<gameObject>")) continue;
					object mapped;
					if(map.TryGetValue(value, out mapped)) field.SetValue(component, mapped);
					else if(value is Array)
					{
						var array = (Array)((Array)value).Clone();
						for(int i = 0; i < array.Length; i++)
							if(array.GetValue(i) != null && map.TryGetValue(array.GetValue(i), out mapped)) array.SetValue(mapped, i);
						field.SetValue(component, array);
					}
					else if(value is IList && value.GetType().IsGenericType)
					{
						var list = (IList)Activator.CreateInstance(value.GetType());
						foreach(object item in (IList)value) list.Add(item != null && map.TryGetValue(item, out mapped) ? mapped : item);
						field.SetValue(component, list);
					}
				}
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
		/// <summary>One frame at the target frame rate (60 until it is set).</summary>
		public static float deltaTime { get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60); } }
	}

	public static class Screen
	{
		// A phone held upright.
		public static int width { get { return 1080; } }
		public static int height { get { return 1920; } }
		public static bool fullScreen { get; set; }
	}

	public static class Application
	{
		static int frameRate = -1;
		public static int targetFrameRate
		{
			get { return frameRate; }
			set { if(frameRate != value) Engine.Print("frame rate", value.ToString()); frameRate = value; }
		}

		/// <summary>The data folder: the GAME_DATA_DIR environment variable, else ./data.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
				path = System.IO.Path.GetFullPath(string.IsNullOrEmpty(path) ? "data" : path);
				System.IO.Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>Set by the host: ends the player once the current frame is done.</summary>
		public static Action QuitHandler;
		public static void OpenURL(string url) { Engine.Print("url", url); }
		public static void Quit() { Engine.Print("quit", "the game ends"); PlayerPrefs.Save(); QuitHandler(); }
	}

	public static class Debug
	{
		/// <summary>
		/// A null message throws here at ToString, where Unity logs the word Null.
		/// </summary>
		public static void Log(object message) { Engine.Print("log", message.ToString()); }
		public static void LogError(object message) { Engine.Print("error", message.ToString()); }
	}

	public enum KeyCode { Escape }

	public struct Touch
	{
		public Vector2 position, deltaPosition;
	}

	/// <summary>Input as the host feeds it, frame by frame.</summary>
	public static class Input
	{
		public static Vector3 mousePosition { get; set; }
		internal static bool buttonDown, buttonHeld, buttonUp, escapeDown;
		internal static List<Touch> touches = new List<Touch>();

		/// <summary>
		/// The button number is ignored, so every button reads the one pressed state; Unity tracks
		/// each mouse button separately.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return buttonDown; }
		public static bool GetMouseButton(int button) { return buttonHeld; }
		public static bool GetMouseButtonUp(int button) { return buttonUp; }
		public static bool GetKeyDown(KeyCode key) { return escapeDown; }
		public static int touchCount { get { return touches.Count; } }
		public static Touch GetTouch(int index) { return touches[index]; }

		public static void Press(Vector3 position) { mousePosition = position; buttonDown = buttonHeld = true; }
		public static void Move(Vector3 position) { mousePosition = position; }
		public static void Release() { buttonHeld = false; buttonUp = true; }
		public static void Escape() { escapeDown = true; }
		public static void SetTouches(params Touch[] newTouches) { touches = newTouches.ToList(); }
		internal static void EndFrame() { buttonDown = buttonUp = escapeDown = false; }
		internal static void Clear() { EndFrame(); buttonHeld = false; touches.Clear(); mousePosition = Vector3.zero; }
	}

	public enum TextAnchor { UpperLeft }

	public class GUIStyleState { public Color textColor; }
	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class GUI
	{
		/// <summary>The labels drawn by OnGUI in the last frame.</summary>
		public static readonly List<string> labels = new List<string>();
		/// <summary>
		/// Only the text is recorded, for the host to read; the rectangle and style are ignored and
		/// nothing is drawn, unlike Unity.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { labels.Add(text); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene { public int buildIndex; }

	public static class SceneManager
	{
		internal static int activeScene;
		/// <summary>Loads at the end of the frame, as Unity does.</summary>
		public static void LoadScene(int index) { Engine.pendingScene = index; }
		public static Scene GetActiveScene() { return new Scene { buildIndex = activeScene }; }
	}
}
