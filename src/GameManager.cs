/*
 * Persistent singleton holding state across scenes: loaded level descriptions keyed by hash code,
 * the current level and its group, editor and scan flags, and the player's material colour. Its
 * first Awake restores the colour, starts loading saved created and scanned levels one per frame,
 * and starts purchasing. LoadLevel picks a description from levelsLoaded and opens scene 1, while
 * the escape path saves work and returns to scene 0. The main-menu background level runs through a
 * named coroutine that LoadLevel cancels.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Fabric.Crashlytics;

/// <summary>
/// Handles persistent data between scenes and the general state of the game.
/// </summary>
public class GameManager : MonoBehaviour
{
	public static GameManager Instance;
	/// <summary>
	/// Pure green at 135/255 intensity.
	/// </summary>
	public static Color PlayerDefaultColor = new Color(0, 135f / 255, 0);

	[HideInInspector]
	public LevelSerializer.LevelDescription currentLevelDescription; // Null if no loaded level
	/// <summary>
	/// Hash code 0 is also what LoadLevel treats as creating a new level.
	/// </summary>
	[HideInInspector]
	public int currentLevelHashCode; // 0 if no loaded level
	[HideInInspector]
	public int[] currentGroupLevelsHashCodes;
	[HideInInspector]
	public bool isLevelCreationMode, isLevelScanMode;
	[HideInInspector]
	public MainUIManager.Page currentPage;

	/// <summary>
	/// Keyed by the string hash of each compressed description.
	/// </summary>
	[HideInInspector]
	public Dictionary<int, LevelSerializer.LevelDescription> levelsLoaded = new Dictionary<int, LevelSerializer.LevelDescription>(); // HashCode and level

	private Material playerMaterial;
	private LevelSerializer.LevelDescription modifiedLevelDescription;

	void Awake()
	{
		if(Instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			Screen.fullScreen = false; // Game in windowed mode
			DontDestroyOnLoad(gameObject);
			Instance = this;

			// The shared material is edited, so every renderer using it takes the colour; an
			// object tagged Player must exist when this runs.
			playerMaterial = GameObject.FindGameObjectWithTag("Player").GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial;
			playerMaterial.color = PlayerDataSaveLoad.Instance.GetPlayerColor();

			// Load created and scanned levels from previous sessions
			StartCoroutine(LoadCreatedAndScannedLevelsCo());

			// Start in-app purchase
			IAPManager.Instance.InitializePurchasing();
		}
	}

	void Start()
	{
		// Start layout
		SoundManager.Instance.PlayMainMenuTheme();
		SoundManager.Instance.PlayWaveSound();
		// The background level starts after 2 s, and only on the main menu page.
		if(currentPage == MainUIManager.Page.MainMenu)
		{
			StartBackgroundLevel(2f);
		}
	}

	void Update()
	{
		// Time.timeSinceLevelLoad > 0 ignores a press in the frame a scene has just loaded.
		if(Input.GetKeyDown(KeyCode.Escape) && Time.timeSinceLevelLoad > 0) // Android back button
		{
			EscapeButtonClicked();
		}
	}

	public void StartBackgroundLevel(float delay)
	{
		// Started by name so that StopCoroutine("StartBackgroundLevelCo") in LoadLevel can cancel
		// it; stopping by name only affects coroutines started by name.
		StartCoroutine("StartBackgroundLevelCo", delay);
	}

	public void LoadLevel(int levelHashCode)
	{
		// A nonzero code must be a key of levelsLoaded, or the dictionary indexer throws
		// KeyNotFoundException.
		if(levelHashCode != 0)
		{
			currentLevelDescription = levelsLoaded[levelHashCode];
			currentLevelHashCode = levelHashCode;

			// Normal play logs the title t, scan mode appends the author a, and creation mode logs
			// nothing.
			if(!isLevelCreationMode && !isLevelScanMode)
			{
				// Report the start in Answers
				Fabric.Answers.Answers.LogLevelStart(currentLevelDescription.t, null);
			}
			else if(isLevelScanMode)
			{
				// Report the start in Answers
				Fabric.Answers.Answers.LogLevelStart(currentLevelDescription.t + " by " + currentLevelDescription.a, null);
			}
		}
		else // Create New Level
		{
			currentLevelDescription = null;
			currentLevelHashCode = 0;
			Fabric.Answers.Answers.LogCustom("Create New Level", null);
		}
			
		StopCoroutine("StartBackgroundLevelCo");
		SceneManager.LoadScene(1);

		SoundManager.Instance.StopMainMenuTheme();
		SoundManager.Instance.PlayButtonSound();
	}

	public int GetNextLevelHashCode()
	{
		// The loop stops one short of the end so i + 1 stays in range. With [A,B,C], current B
		// returns C; current C, or a code not in the array, returns 0.
		int count = currentGroupLevelsHashCodes.Length;
		for(int i = 0; i < count - 1; i++)
		{
			if(currentLevelHashCode == currentGroupLevelsHashCodes[i])
			{
				return currentGroupLevelsHashCodes[i + 1];
			}
		}
		return 0;
	}

	public void EscapeButtonClicked()
	{
		// Build index 0 ignores the back button.
		if(SceneManager.GetActiveScene().buildIndex != 0) // Not intro
		{
			// An open share panel is closed first; only the next press leaves the scene.
			if(LevelEditorUIManager.Instance != null && LevelEditorUIManager.Instance.IsShareLevelPanelOpen())
			{
				LevelEditorUIManager.Instance.HideShareLevelPanel();
			}
			else // Normal back button
			{
				SaveLevelAndPlayerSolution();
				currentLevelDescription = null;
				SceneManager.LoadScene(0);
				// Start is called directly to restart the menu music and, on the main menu page,
				// the background level, because this object persists and Unity runs Start only
				// once.
				Start();
			}
		}
	}

	// Player color
	public void ResetPlayerColor()
	{
		SetPlayerColor(PlayerDefaultColor, true, false);
	}
	public void SetPlayerColor(Color color, bool updatePlayerData, bool savePlayerData)
	{
		playerMaterial.color = color;
		if(updatePlayerData) PlayerDataSaveLoad.Instance.SetPlayerColor(color, savePlayerData);
	}

	// Created level
	public void SaveCreatedLevel()
	{
		// Full changes reserialize the whole level; a null currentLevelDescription means it was
		// never saved, so it is added, otherwise it replaces the current one.
		if(LevelManager.Instance.levelCreatedByPlayerWasModified)
		{
			modifiedLevelDescription = LevelSerializer.GetCurrentLevelDescription(LevelManager.Instance.levelCreatedByPlayerHasASolution);
			if(currentLevelDescription == null)
			{
				PlayerDataSaveLoad.Instance.AddNewCreatedLevel(modifiedLevelDescription);
			}
			else
			{
				PlayerDataSaveLoad.Instance.ReplaceCurrentCreatedLevel(modifiedLevelDescription, false);
			}
			LevelManager.Instance.levelCreatedByPlayerWasModified = false;
		}
		else if(currentLevelDescription != null && LevelManager.Instance.levelCreatedByPlayerBasicInfoWasModified)
		{
			// When only basic info changed on an existing level, it is updated in place. Both
			// flags are cleared so a repeated call does not save again.
			LevelSerializer.UpdateLevelDescriptionBasicInfo(currentLevelDescription);
			PlayerDataSaveLoad.Instance.ReplaceCurrentCreatedLevel(currentLevelDescription, true);
			LevelManager.Instance.levelCreatedByPlayerBasicInfoWasModified = false;
		}
	}

	public void ShareLevel()
	{
		SoundManager.Instance.PlayButtonSound();
		AndroidActivities.Instance.Share();

		Fabric.Answers.Answers.LogCustom("Level Shared", null);
	}

	// Media
	public void FacebookLink()
	{
		SoundManager.Instance.PlayButtonSound();
		Application.OpenURL("https://www.facebook.com/examplegamepage/");

		Fabric.Answers.Answers.LogCustom("Click On Facebook Link", null);
	}

	public void TwitterLink()
	{
		SoundManager.Instance.PlayButtonSound();
		Application.OpenURL("https://twitter.com/ExampleGamePage");

		Fabric.Answers.Answers.LogCustom("Click On Twitter Link", null);
	}

	// Private methods

	private IEnumerator StartBackgroundLevelCo(float delay)
	{
		yield return new WaitForSeconds(delay);
		LevelManager.Instance.StartLevel();
	}

	private IEnumerator LoadCreatedAndScannedLevelsCo()
	{
		List<string> createdLevelsList = PlayerDataSaveLoad.Instance.GetLevelsCreated();
		int length = createdLevelsList.Count;
		for(var i = 0; i < length; i++)
		{
			string levelDescriptionCompressed = createdLevelsList[i];
			// Equal strings give equal keys, so a level present in both lists is stored once, with
			// the scanned copy overwriting.
			int levelHashCode = levelDescriptionCompressed.GetHashCode();
			LevelSerializer.LevelDescription levelDescription = LevelSerializer.Deserialize(levelDescriptionCompressed);
			if(levelDescription != null)
			{
				levelsLoaded[levelHashCode] = levelDescription;
				// Yields one frame per loaded level to spread the work; failures are only logged
				// and do not yield.
				yield return null;
			}
			else Crashlytics.Log("Error deserializing the level description: " + levelDescriptionCompressed);
		}

		List<string> scannedLevelsList = PlayerDataSaveLoad.Instance.GetLevelsScanned();
		length = scannedLevelsList.Count;
		for(var i = 0; i < length; i++)
		{
			string levelDescriptionCompressed = scannedLevelsList[i];
			int levelHashCode = levelDescriptionCompressed.GetHashCode();
			LevelSerializer.LevelDescription levelDescription = LevelSerializer.Deserialize(levelDescriptionCompressed);
			if(levelDescription != null)
			{
				levelsLoaded[levelHashCode] = levelDescription;
				yield return null;
			}
			else Crashlytics.Log("Error deserializing the level description: " + levelDescriptionCompressed);
		}
	}

	private void SaveLevelAndPlayerSolution()
	{
		if(isLevelCreationMode)
		{
			SaveCreatedLevel();
		}

		// The solution is saved whenever any level is loaded, after the created level in editor
		// mode.
		if(currentLevelDescription != null)
		{
			PlayerSolutionSaver.SavePlayerSolution();
		}
	}
}
