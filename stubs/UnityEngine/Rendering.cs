// Stand-in for the Unity engine's rendering side. There is no renderer: materials, sprites,
// renderers, particles and trails are plain holders. The camera does the perspective math the
// game needs, the Animator keeps parameters and the state last played (no clips), and Texture2D
// hands images on to StbImageSharp / StbImageWriteSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		/// <summary>
		/// aspect is always the screen's width over its height and cannot be set, unlike Unity,
		/// where it can be assigned.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectsWithTag("MainCamera").FirstOrDefault(g => g.GetComponent<Camera>() != null);
				return go == null ? null : go.GetComponent<Camera>();
			}
		}

		float TanHalf { get { return (float)Math.Tan(fieldOfView * Math.PI / 360); } }

		public Vector3 WorldToViewportPoint(Vector3 point)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (point - transform.position);
			return new Vector3(0.5f + local.x / (local.z * TanHalf * aspect) / 2, 0.5f + local.y / (local.z * TanHalf) / 2, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 point)
		{
			Vector3 v = WorldToViewportPoint(point);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		public Ray ViewportPointToRay(Vector3 viewport)
		{
			Vector3 direction = new Vector3((2 * viewport.x - 1) * TanHalf * aspect, (2 * viewport.y - 1) * TanHalf, 1);
			// The ray starts at the camera's position, unlike Unity, whose ray starts on the near
			// clip plane.
			return new Ray(transform.position, transform.rotation * direction);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, 0));
		}
	}

	public class Material : Object
	{
		Color tint = Color.white;
		/// <summary>What the player sees of a material: its colour (the frog's).</summary>
		public Color color
		{
			get { return tint; }
			set
			{
				if(tint != value) Engine.Print("colour", name + " " + value);
				tint = value;
			}
		}
		public Material(string name) { this.name = name; }
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class Renderer : Component
	{
		public Material material, sharedMaterial;
		public bool receiveShadows = true;
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 1;
		/// <summary>
		/// Clear does nothing here, unlike Unity, where it removes every point of the trail.
		/// </summary>
		public void Clear() { }
	}

	public class ParticleSystem : Component
	{
		public struct MainModule { public float simulationSpeed { get; set; } }
		/// <summary>
		/// Each read gives a new MainModule with its own simulationSpeed, so a value set through it
		/// is lost, unlike Unity, where the module writes through to the particle system.
		/// </summary>
		public MainModule main { get { return new MainModule(); } }
	}

	public class Animator : Behaviour
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		HashSet<string> triggers = new HashSet<string>();
		public float speed = 1;
		/// <summary>The state last played.</summary>
		public string state = "";
		/// <summary>Set by the host on animators whose changes the player reads off the board
		/// instead (cubes, the frog).</summary>
		public bool silent;
		/// <summary>The host's part of what an animation does with a bool (showing a panel).</summary>
		public Action<string, bool> BoolChanged;

		void Show(string text) { if(!silent) Engine.Print("animator", name + ": " + text); }

		public void SetBool(string parameter, bool value)
		{
			bool old;
			if(bools.TryGetValue(parameter, out old) && old == value) return;
			bools[parameter] = value;
			Show(parameter + " = " + value.ToString().ToLower());
			if(BoolChanged != null) BoolChanged(parameter, value);
		}
		public void SetTrigger(string trigger) { triggers.Add(trigger); Show("trigger " + trigger); }
		public void ResetTrigger(string trigger) { triggers.Remove(trigger); }
		public void Play(string stateName) { state = stateName; Show("plays " + stateName); }

		internal override Component Copy()
		{
			var copy = (Animator)base.Copy();
			copy.bools = new Dictionary<string, bool>(bools);
			copy.triggers = new HashSet<string>(triggers);
			return copy;
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public enum TextureFormat { RGB24, RGBA32 }

	public struct Color32
	{
		public byte r, g, b, a;
		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
		/// <summary>No renderer: the screen read back is blank.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void Apply() { }

		public bool LoadImage(byte[] data)
		{
			StbImageSharp.ImageResult image;
			try { image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch(Exception) { return false; }
			width = image.Width;
			height = image.Height;
			pixels = new Color32[width * height];
			for(int i = 0; i < pixels.Length; i++)
				pixels[i] = new Color32(image.Data[4 * i], image.Data[4 * i + 1], image.Data[4 * i + 2], image.Data[4 * i + 3]);
			return true;
		}

		public byte[] EncodeToJPG(int quality)
		{
			var rgb = new byte[pixels.Length * 3];
			for(int i = 0; i < pixels.Length; i++)
			{
				rgb[3 * i] = pixels[i].r; rgb[3 * i + 1] = pixels[i].g; rgb[3 * i + 2] = pixels[i].b;
			}
			using(var stream = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WriteJpg(rgb, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, quality);
				return stream.ToArray();
			}
		}
	}
}
