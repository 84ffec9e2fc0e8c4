// Stand-in for Fabric's Answers (analytics) and Crashlytics (crash log): each event is printed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Fabric.Answers
{
	/// <summary>
	/// Events are only printed here; the real Answers sends them to Fabric's analytics service.
	/// </summary>
	public static class Answers
	{
		static string Attributes(Dictionary<string, object> attributes)
		{
			return attributes == null ? "" : " {" + string.Join(", ", attributes.Select(a => a.Key + ": " + a.Value)) + "}";
		}
		public static void LogCustom(string eventName, Dictionary<string, object> customAttributes = null)
		{
			Engine.Print("answers", eventName + Attributes(customAttributes));
		}
		public static void LogLevelStart(string level, Dictionary<string, object> customAttributes)
		{
			Engine.Print("answers", "Level Start: " + level + Attributes(customAttributes));
		}
	}
}

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static void Log(string message) { Engine.Print("crashlytics", message); }
	}
}
