using UnityEngine;
using System.Collections.Generic;

public static class LevelSerializer {
	[System.Serializable]
	public class SimpleCubeDescriptor {
		/// <summary>
		/// All Int fields are rounded to whole units; positions marked x100 elsewhere keep two
		/// decimals.
		/// </summary>
		public IntVector3 p; //Position relative to bounds.
		public byte e; //Is end (0, 1).
		public byte f; //Falls (0, 1).
		public CubeInstruction i; //Instruction type (Nothing, Jump, Rewind).
		public IntVector3 d; //Teleport Destination
		public IntVector3 c; //Teleport Color (r, g, b)
	}
	
	[System.Serializable]
	public class LevelDescription {
		public string t = "untitled";
		public string a = "anonymous";
		public byte i; //Solution is included (0, 1).
		public byte tp; //There are teleports in the level.
		public byte f; //Includes falling instructions (0, 1).
		public byte j; //Includes jumping instructions (0, 1).
		public byte r; //Includes rewinding instructions (0, 1).
		public int d; //Camera distance.
		public IntVector3 p; //Camera position (reference for the down right point).
		public IntVector3 c; //Focus point global coordinates.
		public int ra; //Focus point radius.
		public LevelBounds b;
		public IntVector3 s; //Small water lily global coordinates.
		public IntVector3 l; //Large water lily global coordinates.
		public List<SimpleCubeDescriptor> cu;
	}
	
	//Utility structs to handle with vectors.

	[System.Serializable]
	public struct IntVector3 {
		public int x;
		public int y;
		public int z;
	}
	
	[System.Serializable]
	public struct LevelBounds {
		public int mx;
		public int mz; //m min, M max - x and z.
		public int Mx;
		public int Mz;
	}
	
	/// <summary>
	/// Produces compressed JSON text of the current scene's level.
	/// </summary>
	public static string GetCurrentLevelSerialization(bool includesSolution) { //false by default from the server.
		return GetLevelSerialization (GetCurrentLevelDescription (includesSolution));
	}

	public static string GetLevelSerialization (LevelDescription levelDescription) {
		return StringZipper.ZipString (JsonUtility.ToJson (levelDescription));
	}
	
	public static LevelDescription GetCurrentLevelDescription (bool includesSolution) {
		LevelManager lM = LevelManager.Instance;
		
		LevelDescription levelDescription = new LevelDescription ();
		
		UpdateLevelDescriptionBasicInfo (levelDescription);

		levelDescription.i = ConvertBoolToByte(includesSolution);

		List<SimpleCubeDescriptor> cubeDescriptors = new List<SimpleCubeDescriptor> ();
		
		// Bounds start at 0, so the origin is always inside them even when every cube is on one
		// side.
		int minX = 0;
		int minZ = 0;
		int maxX = 0;
		int maxZ = 0;

		lM.InitializeAllLevelCubesArray (false);
		Cube[] allCubesArray = lM.GetAllCubesArray ();
		int allCubesCount = allCubesArray.Length;
		
		//Deciding for each one of the boolean values in the level description structure:
		bool hasTeleports = false;
		bool hasFalling = false;
		bool hasJumping = false;
		bool hasRewind = false;
		
		for (int i = 0; i < allCubesCount; ++i) {
			Cube cube = allCubesArray [i];
			
			// The start cube is never written; only the other cubes are described.
			if (!cube.isStart) {
				Instruction instruction = cube.instruction;
				
				SimpleCubeDescriptor cubeDescriptor = new SimpleCubeDescriptor ();
				
				cubeDescriptor.p = ConvertToIntVector3 (cube.transform.position);
				cubeDescriptor.e = ConvertBoolToByte(cube.isEnd);
				
				cubeDescriptor.f = ConvertBoolToByte (cube.falls);
				if (cubeDescriptor.f == ConvertBoolToByte(true)) {
					hasFalling = true;
				}
				
				// Teleport cubes store destination and colour instead of an instruction type,
				// leaving i at its default.
				if (instruction.teleportDestination == null) {
					cubeDescriptor.i = instruction.instruction;
					
					if (includesSolution) {
						if (!hasJumping && instruction.instruction == CubeInstruction.Jump) {
							hasJumping = true;
						}
						
						if (!hasRewind && instruction.instruction == CubeInstruction.Rewind) {
							hasRewind = true;
						}
					}
				} else {
					hasTeleports = true;
					cubeDescriptor.d = ConvertToIntVector3 (instruction.teleportDestination.transform.position);
					
					Color color = instruction.GetTeleportColor ();
					// Colour channels scaled by 100 and rounded, e.g. r=0.456 gives 46.
					cubeDescriptor.c = ConvertToIntVector3 (100f * new Vector3 (color.r, color.g, color.b));
				}
				
				cubeDescriptors.Add (cubeDescriptor);
				
				minX = Mathf.Min (minX, cubeDescriptor.p.x);
				minZ = Mathf.Min (minZ, cubeDescriptor.p.z);
				maxX = Mathf.Max (maxX, cubeDescriptor.p.x);
				maxZ = Mathf.Max (maxZ, cubeDescriptor.p.z);
			}
		}
		
		// Jump and rewind flags are only detected when the solution is included; otherwise they
		// are forced to 0.
		if (!includesSolution) { //First reason, it saves a foreach, second one is that in this case no solution is included in the levels of the server.
			levelDescription.j = ConvertBoolToByte (false);
			levelDescription.r = ConvertBoolToByte (false);
		} else {
			levelDescription.j = ConvertBoolToByte (hasJumping);
			levelDescription.r = ConvertBoolToByte (hasRewind);
		}
		
		LevelBounds levelBounds = new LevelBounds ();
		
		levelBounds.mx = minX;
		levelBounds.mz = minZ;
		levelBounds.Mx = maxX;
		levelBounds.Mz = maxZ;
		
		//Assigning values to last booleans related to study of level.
		levelDescription.b = levelBounds;
		levelDescription.tp = ConvertBoolToByte(hasTeleports);
		levelDescription.f = ConvertBoolToByte(hasFalling);
		
		levelDescription.cu = cubeDescriptors;
		
		return levelDescription;
	}

	public static void UpdateLevelDescriptionBasicInfo (LevelDescription levelDescription) {
		LevelManager lM = LevelManager.Instance;

		//t, a, p
		levelDescription.t = lM.levelTitle;
		levelDescription.a = lM.levelAuthor;
		
		CameraController cameraController = Camera.main.GetComponent<CameraController> ();
		// Camera values are stored times 100 and rounded, e.g. 12.345 becomes 1235.
		levelDescription.d = Mathf.RoundToInt (cameraController.cameraDistance * 100);
		
		LevelArea levelArea = Camera.main.GetComponent<LevelArea> ();
		// Recomputes the hull here so center and radius reflect the current cubes before they are
		// read below.
		levelArea.CalculateHullPointsCenterAndRadius ();

		levelDescription.p = ConvertToIntVector3 (cameraController.CalculateStartPosition (0f) * 100);
		
		//c, ra
		levelDescription.c = ConvertToIntVector3 (levelArea.center * 100);
		levelDescription.ra = Mathf.RoundToInt (levelArea.radius * 100);

		//s, l
		if (LevelManager.Instance.waterLilyLarge != null) {
			levelDescription.l = ConvertToIntVector3 (LevelManager.Instance.waterLilyLarge.transform.position * 100);
			// Assumes the little lily is set whenever the large one is.
			levelDescription.s = ConvertToIntVector3 (LevelManager.Instance.waterLilyLittle.transform.position * 100);
		} else { //For the random level generator.
			GameObject[] waterLilies = GameObject.FindGameObjectsWithTag ("WaterLily");
			foreach (GameObject waterLily in waterLilies) {
				// Scale x of 1 or more counts as the large lily; if several exist, the last of
				// each kind wins.
				if (waterLily.transform.localScale.x >= 1f) { //Large water lily.
					levelDescription.l = ConvertToIntVector3 (waterLily.transform.position * 100);
				} else {
					levelDescription.s = ConvertToIntVector3 (waterLily.transform.position * 100);
				}
			}
		}
	}

	/// <summary>
	/// Returns null on any unzip or JSON failure after logging the message.
	/// </summary>
	public static LevelDescription Deserialize (string levelDescriptionStringCompressed) {
		try {
			return JsonUtility.FromJson<LevelDescription> (StringZipper.UnzipString (levelDescriptionStringCompressed));
		} catch (System.Exception e) {
			Fabric.Crashlytics.Crashlytics.Log ("Error deserializing the level description: " + e.Message);

			return null;
		}
	}

	public static Vector3 ConvertIntVector3ToVector3 (IntVector3 iVector3) {
		return new Vector3 ((float) iVector3.x, (float) iVector3.y, (float) iVector3.z);
	}
	
	//Utility methods.
	
	static IntVector3 ConvertToIntVector3 (Vector3 v) {
		IntVector3 iVector3 = new IntVector3 ();
		
		iVector3.x = Mathf.RoundToInt (v.x);
		iVector3.y = Mathf.RoundToInt (v.y);
		iVector3.z = Mathf.RoundToInt (v.z);
		
		return iVector3;
	}
	
	static byte ConvertBoolToByte (bool b) {
		return (byte) (b ? 1 : 0);
	}
}
