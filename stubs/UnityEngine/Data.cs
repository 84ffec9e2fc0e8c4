// Stand-in for the Unity engine's PlayerPrefs (kept in a file in the data folder) and
// JsonUtility (handed on to Newtonsoft.Json with Unity's field rules).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				// Unity's store never moves during a run; here a change of GAME_DATA_DIR reloads
				// from the new file and drops values not yet saved.
				if(values == null || loadedFrom != FilePath)
				{
					loadedFrom = FilePath;
					values = File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(loadedFrom)) : new Dictionary<string, object>();
				}
				return values;
			}
		}

		internal static void Forget() { values = null; }
		public static int GetInt(string key) { object v; return Values.TryGetValue(key, out v) ? Convert.ToInt32(v) : 0; }
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static string GetString(string key) { object v; return Values.TryGetValue(key, out v) ? (string)v : ""; }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
	}

	public static class JsonUtility
	{
		// Unity's rules: public fields and private [SerializeField] fields, no properties, no
		// dictionaries, enums as numbers, ISerializationCallbackReceiver honoured.
		class UnityFieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type type)
			{
				var fields = new List<MemberInfo>();
				// Unity also skips fields whose class lacks [Serializable]; this filter does not
				// check that, so such fields are still written.
				for(Type t = type; t != null && t != typeof(object); t = t.BaseType)
					fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false)
							&& !(f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() != typeof(List<>))));
				return fields;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Readable = property.Writable = true;
				return property;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				JsonObjectContract contract = base.CreateObjectContract(objectType);
				if(typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
				{
					contract.OnSerializingCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
					contract.OnDeserializedCallbacks.Add((o, c) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
				}
				return contract;
			}
		}

		static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new UnityFieldsResolver(), ObjectCreationHandling = ObjectCreationHandling.Replace };

		public static string ToJson(object obj) { return JsonConvert.SerializeObject(obj, settings); }
		public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json, settings); }
	}
}
