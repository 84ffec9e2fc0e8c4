/*
 * Switches the game between a normal look and a low-power look. A persistent singleton lowers the
 * frame rate and swaps materials and shadow reception on cubes, water and lily pads, finding each
 * by tag at the moment it is called.
 */
using UnityEngine;
using Fabric.Answers;
using System.Collections.Generic;

public class BatteryModeManager : MonoBehaviour
{
	public static BatteryModeManager Instance;

	[SerializeField]
	private Material normalWaterMaterial, normalFloatingMaterial, normalFloatingFoamMaterial, batterySaverMaterial;

	GameObject[] allMainMenuCubes;

	/// <summary>
	/// The first instance survives scene loads and reports once whether saving mode was on at
	/// launch. Any later duplicate destroys its own GameObject.
	/// </summary>
	void Awake()
	{
		if(Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);

			string eventName = "Battery Saving Mode";
			var level = new Dictionary<string, object>
			{
				{ "Saving Mode On Start", PlayerPreferences.IsBatterySavingModeOn().ToString() },
			};
			Answers.LogCustom(eventName, level);
		}
		else Destroy(gameObject);
	}

	public void SetBatterySavingMode(bool on)
	{
		// 40 fps when saving battery, 60 otherwise.
		Application.targetFrameRate = on ? 40 : 60;

		// Searched anew on each call, so only cubes present in the current scene are switched;
		// components without a Cube are skipped in SetCubeBatterySavingMode.
		allMainMenuCubes = GameObject.FindGameObjectsWithTag("Cube");
		int count = allMainMenuCubes.Length;
		for(var i = 0; i < count; i++)
		{
			SetCubeBatterySavingMode(allMainMenuCubes[i].GetComponent<Cube>(), on);
		}

		SetEnvironmentBatterySavingMode(on);
	}

	public void SetCubeBatterySavingMode(Cube cube, bool on)
	{
		if(cube != null)
		{
			cube.SetBatterySavingMode(on, batterySaverMaterial, normalFloatingFoamMaterial);
		}
	}

	public void SetEnvironmentBatterySavingMode(bool on)
	{
		// Water
		GameObject waterGO = GameObject.FindGameObjectWithTag("Water");
		waterGO.GetComponent<MeshRenderer>().material = on ? batterySaverMaterial : normalWaterMaterial;
		waterGO.GetComponent<MeshRenderer>().receiveShadows = !on;

		// Lillypads
		GameObject[] lillypads = GameObject.FindGameObjectsWithTag("WaterLily");
		foreach(GameObject lillypad in lillypads)
		{
			MeshRenderer[] pads = lillypad.GetComponentsInChildren<MeshRenderer>();
			foreach(MeshRenderer pad in pads)
			{
				// Pads whose local rotation quaternion has a nonzero x component get the floating
				// material and the rest get the foam material. In saving mode both use the saver
				// material and stop receiving shadows.
				if(pad.transform.localRotation.x != 0)
				{
					pad.material = on ? batterySaverMaterial : normalFloatingMaterial;
				}
				else
				{
					pad.material = on ? batterySaverMaterial : normalFloatingFoamMaterial;
				}
				pad.receiveShadows = !on;
			}
		}
	}
}
