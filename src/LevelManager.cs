using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Builds the level of GameManager.currentLevelDescription, keeps its cubes and runs a try: start,
/// retry, the end reached. In the main menu the cubes of the scene form the background level.
/// </summary>
public class LevelManager : MonoBehaviour
{
	public static LevelManager Instance;

	[SerializeField]
	private GameObject cubePrefab;
	[SerializeField]
	private Transform cubesParent;
	[SerializeField]
	private PlayerMove player;

	public GameObject waterLilyLarge, waterLilyLittle;
	public float playerSpeed = 2;

	[HideInInspector]
	public bool levelStarted, jumpAvailable, rewindAvailable;
	[HideInInspector]
	public string levelTitle = "My puzzle", levelAuthor = "Anonymous";
	[HideInInspector]
	public bool levelCreatedByPlayerWasModified, levelCreatedByPlayerBasicInfoWasModified, levelCreatedByPlayerHasASolution;
	[HideInInspector]
	public Cube selectedCube;
	[HideInInspector]
	public int nextLevelHashCode;

	private Cube[] allCubes;
	/// <summary>
	/// The instructions stored with the level (its solution), by position.
	/// </summary>
	private Dictionary<Vector3, CubeInstruction> levelSolution = new Dictionary<Vector3, CubeInstruction>();

	void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		if(SceneManager.GetActiveScene().buildIndex != 0 && GameManager.Instance != null)
		{
			BuildLevel(GameManager.Instance.currentLevelDescription);
		}
		InitializeAllLevelCubesArray(true);
		BatteryModeManager.Instance.SetBatterySavingMode(PlayerPreferences.IsBatterySavingModeOn());
	}

	private void BuildLevel(LevelSerializer.LevelDescription levelDescription)
	{
		bool isLevelCreationMode = GameManager.Instance.isLevelCreationMode;
		if(levelDescription == null)
		{
			string authorName = PlayerPreferences.GetAuthorName();
			levelAuthor = authorName.Length == 0 ? "Anonymous" : authorName;
			LevelUIManager.Instance.UpdateLevelTitleAndAuthor();
			return;
		}

		levelTitle = levelDescription.t;
		levelAuthor = levelDescription.a;
		jumpAvailable = levelDescription.j == 1;
		rewindAvailable = levelDescription.r == 1;

		List<Cube> cubes = new List<Cube>();
		foreach(LevelSerializer.SimpleCubeDescriptor cubeDescriptor in levelDescription.cu)
		{
			Cube cube = GetNewCube();
			cube.transform.SetParent(cubesParent);
			cube.transform.position = LevelSerializer.ConvertIntVector3ToVector3(cubeDescriptor.p);
			cube.Initialize();
			if(cubeDescriptor.f == 1) cube.ToggleFalls();
			cube.SetIsEnd(cubeDescriptor.e == 1);
			levelSolution[cube.transform.position] = cubeDescriptor.i;
			cubes.Add(cube);
		}

		// Teleporter pairs, each cube naming the other
		int teleportersNumber = 0;
		for(int i = 0; i < cubes.Count; i++)
		{
			LevelSerializer.SimpleCubeDescriptor cubeDescriptor = levelDescription.cu[i];
			if(cubeDescriptor.d.x != 0 || cubeDescriptor.d.z != 0)
			{
				Instruction instruction = cubes[i].instruction;
				instruction.teleportDestination = GetCubeIn(cubes, LevelSerializer.ConvertIntVector3ToVector3(cubeDescriptor.d));
				instruction.ShowTeleportSprite();
				Vector3 color = LevelSerializer.ConvertIntVector3ToVector3(cubeDescriptor.c) / 100f;
				instruction.SetTeleportColor(new Color(color.x, color.y, color.z));
				if(i < cubes.IndexOf(instruction.teleportDestination))
				{
					teleportersNumber++;
					if(TeleportsColorizer.Instance != null) TeleportsColorizer.Instance.RemoveColor(instruction.GetTeleportColor());
				}
			}
		}

		waterLilyLittle.transform.position = LevelSerializer.ConvertIntVector3ToVector3(levelDescription.s) / 100f;
		waterLilyLarge.transform.position = LevelSerializer.ConvertIntVector3ToVector3(levelDescription.l) / 100f;

		LevelUIManager.Instance.UpdateLevelTitleAndAuthor();
		InitializeAllLevelCubesArray(true);
		foreach(Cube cube in allCubes)
		{
			cube.instruction.InitializeJumpAndRewindButtons();
		}

		if(isLevelCreationMode)
		{
			// The creator's instructions are on the cubes, and the editor counts what is used
			ShowLevelSolution();
			int fallingCubesNumber = cubes.FindAll(cube => cube.falls && !cube.isEnd).Count;
			int cubesNumber = cubes.FindAll(cube => !cube.falls && !cube.isEnd).Count;
			LevelEditorManager.Instance.SetCreatedCubes(allCubes);
			LevelEditorManager.Instance.SetLevelElementsNumber(cubesNumber, fallingCubesNumber, teleportersNumber);
			levelCreatedByPlayerHasASolution = levelDescription.i == 1;
		}
		else
		{
			if(!GameManager.Instance.isLevelScanMode)
			{
				nextLevelHashCode = GameManager.Instance.GetNextLevelHashCode();
			}

			// The player's own instructions, the solution stays hidden
			PlayerSolutionSaver.PlayerSolution playerSolution = PlayerDataSaveLoad.Instance.GetCurrentLevelPlayerSolution();
			if(playerSolution != null)
			{
				foreach(PlayerSolutionSaver.InstructionLocation location in playerSolution.i)
				{
					Cube cube = GetCubeAtPosition(new Vector3(location.x, 0, location.z));
					if(cube != null && cube.CanSetInstruction()) cube.instruction.SetInstruction(location.i, false);
				}
			}
		}
	}

	public void InitializeAllLevelCubesArray(bool resetCubes)
	{
		GameObject[] cubeObjects = GameObject.FindGameObjectsWithTag("Cube");
		allCubes = new Cube[cubeObjects.Length];
		for(int i = 0; i < cubeObjects.Length; i++)
		{
			allCubes[i] = cubeObjects[i].GetComponent<Cube>();
			if(resetCubes) allCubes[i].SteppedOn(false);
		}
	}

	public Cube[] GetAllCubesArray()
	{
		if(allCubes == null) InitializeAllLevelCubesArray(false);
		return allCubes;
	}

	public Cube GetCubeAtPosition(Vector3 position)
	{
		return GetCubeIn(GetAllCubesArray(), position);
	}

	private static Cube GetCubeIn(IEnumerable<Cube> cubes, Vector3 position)
	{
		foreach(Cube cube in cubes)
		{
			if(cube != null && Mathf.Abs(cube.transform.position.x - position.x) < 0.01f && Mathf.Abs(cube.transform.position.z - position.z) < 0.01f)
			{
				return cube;
			}
		}
		return null;
	}

	public Cube GetNewCube()
	{
		Cube cube = Instantiate(cubePrefab).GetComponent<Cube>();
		BatteryModeManager.Instance.SetCubeBatterySavingMode(cube, PlayerPreferences.IsBatterySavingModeOn());
		return cube;
	}

	public void ClickInLevel(Vector3 position)
	{
		if(LevelEditorManager.Instance != null && LevelEditorManager.Instance.levelEditMode)
		{
			LevelEditorManager.Instance.ClickInLevel(position);
			return;
		}

		// Vector3.one only closes the open instructions canvas
		Cube cube = position == Vector3.one ? null : GetCubeAtPosition(position);
		HideOpenInstructionsCanvas();
		if(cube != null && cube.CanSetInstruction())
		{
			cube.instruction.ShowInstructionsCanvas();
			selectedCube = cube;
		}
	}

	public void HideOpenInstructionsCanvas()
	{
		if(selectedCube != null)
		{
			selectedCube.instruction.HideInstructionsCanvas();
		}
	}

	public void StartLevel()
	{
		HideOpenInstructionsCanvas();
		levelStarted = true;
		player.moveSpeed = playerSpeed;
		player.GetComponent<PlayerJump>().Jump(playerSpeed, true);
	}

	public void RetryLevel()
	{
		levelStarted = false;
		player.Reset();
		foreach(Cube cube in GetAllCubesArray())
		{
			cube.SteppedOn(false);
			cube.instruction.Reset();
		}
	}

	public void ArrivedAtLevelEnd()
	{
		// The main menu's background level just ends
		if(LevelUIManager.Instance == null) return;

		foreach(Cube cube in GetAllCubesArray())
		{
			if(!cube.isStart && !cube.isEnd && !cube.steppedOn)
			{
				LevelUIManager.Instance.SomeCubesMissed();
				return;
			}
		}

		LevelUIManager.Instance.LevelCleared();
		if(GameManager.Instance.isLevelCreationMode)
		{
			levelCreatedByPlayerHasASolution = true;
			levelCreatedByPlayerWasModified = true;
		}
		else
		{
			PlayerDataSaveLoad.Instance.SetLevelCleared();
			if(nextLevelHashCode != 0)
			{
				PlayerDataSaveLoad.Instance.SetLevelUnlocked(nextLevelHashCode, true);
			}
		}
	}

	public void ShowLevelSolution()
	{
		foreach(Cube cube in GetAllCubesArray())
		{
			CubeInstruction instruction;
			if(levelSolution.TryGetValue(cube.transform.position, out instruction) && cube.instruction.teleportDestination == null)
			{
				cube.instruction.SetInstruction(instruction, false);
			}
		}
	}

	public void ClearInstructions()
	{
		foreach(Cube cube in GetAllCubesArray())
		{
			if(cube.instruction.teleportDestination == null)
			{
				cube.instruction.SetInstruction(CubeInstruction.None, false);
			}
		}
	}
}
