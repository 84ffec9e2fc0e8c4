// Stand-in for UnityEngine.Advertisements (the Unity Ads network): an ad is always ready and,
// once shown, ends Finished.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool IsReady(string placementId) { return true; }

		public static void Show(string placementId, ShowOptions showOptions)
		{
			Engine.Print("ad", placementId + " shown to the end");
			if(showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(ShowResult.Finished);
		}
	}
}
