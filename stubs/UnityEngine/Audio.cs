// Stand-in for the Unity engine's audio and assets: there is no audio device, so an AudioSource
// prints the name of the clip the player would hear; clips are blank placeholders; a TextAsset
// holds the text of a data file shipped with the game.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = loop;
			Engine.Print("sound", clip.name + (loop ? " (looping)" : ""));
		}

		public void Stop()
		{
			if(isPlaying) Engine.Print("sound", clip.name + " stops");
			isPlaying = false;
		}

		public void PlayOneShot(AudioClip oneShot) { Engine.Print("sound", oneShot.name); }
	}

	public class TextAsset : Object
	{
		public readonly string text;
		public TextAsset(string name, string text) { this.name = name; this.text = text; }
	}
}
