using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's own instructions per level hash code. JsonUtility does not serialize
/// dictionaries, so the pairs are kept in two lists around serialization.
/// </summary>
[System.Serializable]
public class PlayerSolutionsDictionary : ISerializationCallbackReceiver
{
	public Dictionary<int, PlayerSolutionSaver.PlayerSolution> dictionary = new Dictionary<int, PlayerSolutionSaver.PlayerSolution>();

	[SerializeField]
	private List<int> keys = new List<int>();
	[SerializeField]
	private List<PlayerSolutionSaver.PlayerSolution> values = new List<PlayerSolutionSaver.PlayerSolution>();

	public void OnBeforeSerialize()
	{
		keys = new List<int>(dictionary.Keys);
		values = new List<PlayerSolutionSaver.PlayerSolution>(dictionary.Values);
	}

	public void OnAfterDeserialize()
	{
		dictionary = new Dictionary<int, PlayerSolutionSaver.PlayerSolution>();
		for(int i = 0; i < keys.Count && i < values.Count; i++)
		{
			dictionary[keys[i]] = values[i];
		}
	}
}
