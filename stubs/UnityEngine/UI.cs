// Stand-in for Unity's UI (UnityEngine.UI) and EventSystem (UnityEngine.EventSystems): plain
// components that print the text a player would read. A Button records the handler the scene
// wires to it, so the host can press it.
namespace UnityEngine.UI
{
	public enum HorizontalWrapMode { Wrap, Overflow }

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Text : Graphic
	{
		string value = "";
		public int fontSize;
		public HorizontalWrapMode horizontalOverflow;
		public string text
		{
			get { return value; }
			set
			{
				if(this.value != value) Engine.Print("text", name + ": " + (value ?? "").Replace("\n", " "));
				this.value = value;
			}
		}
	}

	public class Image : Graphic
	{
		Sprite shown;
		public Sprite sprite
		{
			get { return shown; }
			set
			{
				if(shown != value && value != null) Engine.Print("image", name + " shows " + value.name);
				shown = value;
			}
		}
	}
	public class RawImage : Graphic
	{
		Texture shown;
		public Texture texture
		{
			get { return shown; }
			set
			{
				shown = value;
				if(value != null) Engine.Print("image", name + " shows a " + value.width + "x" + value.height + " image");
			}
		}
	}
	public class RectMask2D : Behaviour { }
	public class CanvasScaler : Behaviour { }

	public class Button : Behaviour
	{
		/// <summary>The handler the scene wires to the button: the host's press calls it.</summary>
		public Component clickTarget;
		public string clickMethod;
	}

	public class InputField : Behaviour
	{
		string value = "";
		public string text
		{
			get { return value; }
			set
			{
				if(this.value != value) Engine.Print("input", name + ": " + value);
				this.value = value;
			}
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem
	{
		public static EventSystem current = new EventSystem();
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
	}
}
