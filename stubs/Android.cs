// Stand-in for Unity's Android bridge (AndroidJavaClass, AndroidJavaObject, AndroidJNI) and the
// game's Android plugin behind it: the camera and gallery fragments hand back the image file the
// user names (the host's `photo PATH`) by calling the named GameObject's method, as the plugin
// does; the share fragment prints the file. There is no Java VM here, so AndroidJNI fails.
using System;

namespace UnityEngine
{
	public struct jvalue { }

	public static class AndroidPlugin
	{
		/// <summary>The image the camera or the gallery gives next; empty: the user cancels.</summary>
		public static string nextPhotoPath = "";

		internal static void HandBackPhoto(string gameObjectName, string callbackMethod)
		{
			string path = nextPhotoPath;
			nextPhotoPath = "";
			GameObject target = GameObject.Find(gameObjectName);
			if(target != null) target.SendMessage(callbackMethod, path);
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		public IntPtr GetRawObject() { throw new NotSupportedException("no Java VM"); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string className;
		public AndroidJavaClass(string className) { this.className = className; }

		public T GetStatic<T>(string fieldName) { throw new NotSupportedException("no Java VM"); }

		public void CallStatic(string methodName, params object[] args)
		{
			if(className.EndsWith(".CameraFragment") && methodName == "camera")
			{
				Engine.Print("camera", "opened");
				AndroidPlugin.HandBackPhoto((string)args[0], (string)args[2]);
			}
			else if(className.EndsWith(".GalleryFragment") && methodName == "openGallery")
			{
				Engine.Print("gallery", "opened");
				AndroidPlugin.HandBackPhoto((string)args[0], (string)args[1]);
			}
			else if(className.EndsWith(".ShareFragment") && methodName == "share")
			{
				Engine.Print("share", (string)args[0]);
			}
			else throw new NotSupportedException(className + "." + methodName);
		}
	}

	public static class AndroidJNI
	{
		public static IntPtr FindClass(string name) { throw new NotSupportedException("no Java VM"); }
		public static IntPtr CallObjectMethod(IntPtr obj, IntPtr method, jvalue[] args) { throw new NotSupportedException("no Java VM"); }
		public static string CallStringMethod(IntPtr obj, IntPtr method, jvalue[] args) { throw new NotSupportedException("no Java VM"); }
	}

	public static class AndroidJNIHelper
	{
		public static IntPtr GetMethodID(IntPtr cls, string name, string signature) { throw new NotSupportedException("no Java VM"); }
	}
}
