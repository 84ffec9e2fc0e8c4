/*
 * Records which instruction the player placed on each cube of the current level and saves it
 * through PlayerDataSaveLoad only when it differs from the stored solution.
 */
using UnityEngine;
using System.Collections.Generic;

public static class PlayerSolutionSaver {
	[System.Serializable]
	public class InstructionLocation {
		public int x;
		public int z;
		public CubeInstruction i;
	}
	
	[System.Serializable]
	public class PlayerSolution {
		public List<InstructionLocation> i;
	}

	public static void SavePlayerSolution () {
		PlayerSolution playerSolution = new PlayerSolution ();
		List<InstructionLocation> instructionLocationList = new List<InstructionLocation> ();
		
		Cube[] cubes = LevelManager.Instance.GetAllCubesArray ();
		int cubesCount = cubes.Length;
		for (int i = 0; i < cubesCount; ++i) {
			Instruction instruction = cubes [i].instruction;
			// Cubes without an instruction are skipped, and positions are rounded to whole x and z
			// units.
			if (instruction.instruction != CubeInstruction.None) {
				InstructionLocation instructionLocation = new InstructionLocation ();
				
				instructionLocation.x = Mathf.RoundToInt (instruction.transform.position.x);
				instructionLocation.z = Mathf.RoundToInt (instruction.transform.position.z);
				instructionLocation.i = instruction.instruction;
				
				instructionLocationList.Add (instructionLocation);
			}
		}
		
		playerSolution.i = instructionLocationList;
		
		// Skipping the save when nothing changed avoids rewriting identical data.
		if (!AreSolutionsEqual (playerSolution, PlayerDataSaveLoad.Instance.GetCurrentLevelPlayerSolution ())) {
			PlayerDataSaveLoad.Instance.SaveCurrentLevelPlayerSolution (playerSolution);
		}
	}

	public static bool AreSolutionsEqual (PlayerSolution solution1, PlayerSolution solution2) {
		// Two null solutions count as equal; exactly one null counts as different.
		if (solution1 == null && solution2 == null) {
			return true;
		} else if (solution1 == null || solution2 == null) {
			return false;
		}

		if (solution1.i.Count != solution2.i.Count) {
			return false;
		}

		int n = solution1.i.Count;
		// Entries are matched by index, so the same placements listed in a different cube order
		// count as different.
		for (int i = 0; i < n; ++i) {
			InstructionLocation instruction1 = solution1.i [i];
			InstructionLocation instruction2 = solution2.i [i];

			if (instruction1.x != instruction2.x ||
			    instruction1.z != instruction2.z ||
			    instruction1.i != instruction2.i) {
				return false;
			}
		}

		return true;
	}
}
