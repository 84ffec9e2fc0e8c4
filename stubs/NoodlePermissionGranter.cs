// Stand-in for NoodlePermissionGranter, the Android runtime-permission plugin: it grants every
// request, unless a test's own call refuses them.
using System;

public static class NoodlePermissionGranter
{
	public enum NoodleAndroidPermission { GalleryOpening }

	public static event Action<bool> PermissionRequestCallback;

	/// <summary>Only a test sets this: the user says no.</summary>
	public static bool UserRefuses;

	public static void GrantPermission(NoodleAndroidPermission permission)
	{
		UnityEngine.Engine.Print("permission", permission + (UserRefuses ? " refused" : " granted"));
		if(PermissionRequestCallback != null) PermissionRequestCallback(!UserRefuses);
	}
}
