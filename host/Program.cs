// The host: plays the part of the Unity player. It loads the scenes, runs the frames and turns
// the typed commands of standard input (one a line) into touches, key presses and button presses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
	static bool quitting;

	public static void Main()
	{
		Application.QuitHandler = () => quitting = true;
		Start();
		string line;
		while(!quitting && (line = Console.ReadLine()) != null)
		{
			if(line.Trim() == "quit") break;
			Run(line);
		}
	}

	/// <summary>Starts the game: scene 0 and its first frame.</summary>
	public static void Start()
	{
		Engine.SceneBuilder = Scenes.Build;
		Engine.LoadFirstScene();
		Engine.Frame();
	}

	static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

	static void Frames(float seconds)
	{
		for(float t = 0; t < seconds - 1e-4f; t += Time.deltaTime) Engine.Frame();
	}

	/// <summary>Runs one typed command.</summary>
	public static void Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0 || words[0].StartsWith("#")) return;
		try
		{
			switch(words[0])
			{
				case "tap": Drag(new[] { Board(words[1], words[2]) }); return;
				case "drag":
					var points = new List<Vector3>();
					for(int i = 1; i + 1 < words.Length; i += 2) points.Add(Board(words[i], words[i + 1]));
					if(points.Count < 2) { Say("drag needs two points or more"); return; }
					Drag(points.ToArray());
					return;
				case "pinch": Pinch(Number(words[1])); return;
				case "escape": UnityEngine.Input.Escape(); Engine.Frame(); return;
				case "wait": Frames(Number(words[1])); return;
				case "photo":
					if(!File.Exists(words[1])) { Say("no such file: " + words[1]); return; }
					AndroidPlugin.nextPhotoPath = Path.GetFullPath(words[1]);
					return;
				case "look": Look(); return;
			}
			Press(line.Trim());
		}
		catch(Exception e) when(e is IndexOutOfRangeException || e is FormatException)
		{
			Say("cannot read the command: " + line.Trim());
		}
	}

	static void Say(string text) { Engine.Output("[host] " + text); }

	/// <summary>The screen point of the board's grid point X,Z.</summary>
	static Vector3 Board(string x, string z)
	{
		Camera camera = Camera.main;
		return camera == null ? Vector3.zero : camera.WorldToScreenPoint(new Vector3(Number(x), 0, Number(z)));
	}

	/// <summary>A press on the board, moved through the points in small steps, then released.
	/// A press on the board leaves any selected UI control.</summary>
	static void Drag(Vector3[] points)
	{
		EventSystem.current.SetSelectedGameObject(null);
		UnityEngine.Input.Press(points[0]);
		Engine.Frame();
		for(int i = 1; i < points.Length; i++)
		{
			int steps = Math.Max(1, (int)((points[i] - points[i - 1]).magnitude / 20));
			for(int s = 1; s <= steps; s++)
			{
				UnityEngine.Input.Move(points[i - 1] + (points[i] - points[i - 1]) * ((float)s / steps));
				Engine.Frame();
			}
		}
		UnityEngine.Input.Release();
		Engine.Frame();
	}

	/// <summary>Two fingers D pixels further apart (negative: closer) over one frame, on the board:
	/// they leave any selected UI control.</summary>
	static void Pinch(float distance)
	{
		EventSystem.current.SetSelectedGameObject(null);
		var center = new Vector2(Screen.width / 2, Screen.height / 2);
		float now = 400 + Math.Max(0, distance);
		var half = new Vector2(now / 2, 0);
		var delta = new Vector2(distance / 2, 0);
		UnityEngine.Input.SetTouches(new Touch { position = center - half, deltaPosition = new Vector2(-delta.x, 0) },
			new Touch { position = center + half, deltaPosition = delta });
		Engine.Frame();
		UnityEngine.Input.SetTouches();
		Engine.Frame();
	}

	static IEnumerable<GameObject> LiveObjects() { return Engine.objects.Where(g => !g.destroyed && !g.isAsset); }

	/// <summary>`Type.Method [ARG]`, `Type#N.Method [ARG]` or `Type@X,Z.Method [ARG]`: a press on the
	/// control wired to that public handler.</summary>
	static void Press(string command)
	{
		Match match = Regex.Match(command, @"^(\w+)(?:#(\d+)|@(-?[\d.]+),(-?[\d.]+))?\.(\w+)(?:\s+(.*))?$");
		if(!match.Success) { Say("unknown command: " + command); return; }
		Type type = typeof(Program).Assembly.GetTypes().FirstOrDefault(t => t.Name == match.Groups[1].Value && typeof(Component).IsAssignableFrom(t));
		if(type == null) { Say("unknown component: " + match.Groups[1].Value); return; }
		List<Component> found = LiveObjects().SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c)).ToList();
		Component target;
		if(match.Groups[3].Success)
		{
			var position = new Vector3(Number(match.Groups[3].Value), 0, Number(match.Groups[4].Value));
			target = found.FirstOrDefault(c => c.GetComponentInParent<Cube>() != null && c.GetComponentInParent<Cube>().transform.position == position);
		}
		else
		{
			int index = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 0;
			target = index < found.Count ? found[index] : null;
		}
		if(target == null) { Say("no such " + command.Split('.')[0]); return; }

		string methodName = match.Groups[5].Value;
		MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1);
		if(method == null) { Say(type.Name + " has no handler " + methodName); return; }
		object[] arguments = null;
		if(method.GetParameters().Length == 1)
		{
			Type parameter = method.GetParameters()[0].ParameterType;
			string text = match.Groups[6].Success ? match.Groups[6].Value : "";
			if(text.Length == 0 && parameter != typeof(string)) { Say(methodName + " needs a value"); return; }
			arguments = new[] { parameter.IsEnum ? Enum.Parse(parameter, text, true) : parameter == typeof(string) ? text : Convert.ChangeType(text, parameter, CultureInfo.InvariantCulture) };
		}

		// The control a player would press: the button wired to the handler, else the object itself
		Button button = LiveObjects().SelectMany(g => g.components).OfType<Button>().FirstOrDefault(b => b.clickTarget == target && b.clickMethod == methodName);
		GameObject pressed = button != null ? button.gameObject : target.gameObject;
		button = button ?? pressed.GetComponent<Button>();
		if(!pressed.activeInHierarchy || (button != null && !button.enabled))
		{
			Say(command + ": that control cannot be pressed now");
			return;
		}
		EventSystem.current.SetSelectedGameObject(pressed);
		try { method.Invoke(target, arguments); }
		catch(TargetInvocationException e) { Engine.Print("exception", e.InnerException.ToString()); }
		Engine.Frame();
	}

	static string Facing(Vector3 forward)
	{
		if(Math.Abs(forward.x) > Math.Abs(forward.z)) return forward.x > 0 ? "Right" : "Left";
		return forward.z > 0 ? "Up" : "Down";
	}

	/// <summary>The board: each cube, the frog, the camera and the labels OnGUI drew.</summary>
	static void Look()
	{
		foreach(GameObject go in GameObject.FindGameObjectsWithTag("Cube").OrderBy(g => g.transform.position.z).ThenBy(g => g.transform.position.x))
		{
			Cube cube = go.GetComponent<Cube>();
			Vector3 p = go.transform.position;
			string kind = cube.isStart ? "start" : cube.isEnd ? "end" : cube.falls ? "falling" : "plain";
			string instruction = cube.instruction.teleportDestination != null
				? "teleport to " + Math.Round(cube.instruction.teleportDestination.transform.position.x) + "," + Math.Round(cube.instruction.teleportDestination.transform.position.z)
				: cube.instruction.instruction.ToString();
			Say(string.Format("cube {0},{1} {2} {3}{4}{5}", Math.Round(p.x), Math.Round(p.z), kind, instruction,
				cube.underWater ? " under water" : "", LevelManager.Instance != null && LevelManager.Instance.selectedCube == cube ? " (instructions open)" : ""));
		}
		GameObject frog = GameObject.FindGameObjectWithTag("Player");
		if(frog != null)
			Say(string.Format(CultureInfo.InvariantCulture, "frog at {0:0.##},{1:0.##} facing {2}", frog.transform.position.x, frog.transform.position.z, Facing(frog.transform.forward)));
		if(Camera.main != null)
		{
			Vector3 c = Camera.main.transform.position;
			Say(string.Format(CultureInfo.InvariantCulture, "camera at {0:0.##},{1:0.##},{2:0.##}", c.x, c.y, c.z));
		}
		foreach(string label in GUI.labels) Say("label: " + label);
	}
}
