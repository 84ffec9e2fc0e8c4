/*
 * Parses the standard levels file into groups of level hash codes, caching each parsed level in
 * GameManager's levelsLoaded table under its string's hash, and fills the main-menu panels from
 * those groups and from PlayerDataSaveLoad's progress. SelectGroup shows one group,
 * RefreshCreateOrScanPanel rebuilds the created or scanned list, and the Update…Panel methods read
 * levelsLoaded by hash code, so the level must be cached first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// The level lists of the main menu: the standard level groups shipped in the levels file (one
/// level string a line, a blank line between groups), the created and the scanned levels, and the
/// delete, share and scanned panels.
/// </summary>
public class LevelsInfoManager : MonoBehaviour
{
	public enum GroupStatus { NotStarted, Started, Completed }

	public static LevelsInfoManager Instance;

	[SerializeField]
	private TextAsset standardLevelsFile;
	[SerializeField]
	private LevelsGroupPanelUI[] levelsGroupPanels;
	[SerializeField]
	private LevelPanelUI[] standardLevelPanels;
	[SerializeField]
	private Transform createOrScanLevelsParent;
	[SerializeField]
	private GameObject levelPanelPrefab;
	[SerializeField]
	private GameObject createNewLevelButton;
	[SerializeField]
	private LevelPanelUI deleteLevelPanel, shareLevelPanel, scannedLevelPanel;
	[SerializeField]
	private RawImage shareLevelQRCodeImage;

	/// <summary>
	/// One array per group in file order, filled once in Awake; its indexes are the group indexes
	/// the other methods use.
	/// </summary>
	private List<int[]> groupsLevelsHashCodes = new List<int[]>();
	private List<GameObject> createOrScanLevelPanels = new List<GameObject>();

	void Awake()
	{
		Instance = this;

		List<int> groupLevels = new List<int>();
		// The appended newline closes the last group even when the file does not end in a blank
		// line: "A\nB\n\nC" gives A, B, blank, C, blank, so the groups are [A,B] and [C]. Several
		// blank lines in a row add no empty group, since a blank line only closes a group that has
		// levels.
		foreach(string line in (standardLevelsFile.text + "\n").Split('\n'))
		{
			// Trim also drops a carriage return left by Windows line ends.
			string levelString = line.Trim();
			if(levelString.Length > 0)
			{
				groupLevels.Add(levelString.GetHashCode());
				GameManager.Instance.levelsLoaded[levelString.GetHashCode()] = LevelSerializer.Deserialize(levelString);
			}
			else if(groupLevels.Count > 0)
			{
				groupsLevelsHashCodes.Add(groupLevels.ToArray());
				groupLevels.Clear();
			}
		}
	}

	void Start()
	{
		if(GameManager.Instance.currentPage == MainUIManager.Page.StandardLevels)
		{
			SelectGroup(PlayerPreferences.GetSelectedLevelGroup(), true, false);
		}
	}

	public void SelectGroup(int groupIndex, bool checkGroupCleared, bool playSound)
	{
		PlayerPreferences.SetSelectedLevelGroup(groupIndex);
		int[] levelsHashCodes = groupsLevelsHashCodes[groupIndex];
		GameManager.Instance.currentGroupLevelsHashCodes = levelsHashCodes;

		// The first level of a group is always open
		PlayerDataSaveLoad.Instance.SetLevelUnlocked(levelsHashCodes[0], true);

		// Panels past the group's size are hidden, and levels past the panel count are not shown.
		for(int i = 0; i < standardLevelPanels.Length; i++)
		{
			bool hasLevel = i < levelsHashCodes.Length;
			standardLevelPanels[i].gameObject.SetActive(hasLevel);
			if(hasLevel)
			{
				standardLevelPanels[i].UpdateLevelDescription(GameManager.Instance.levelsLoaded[levelsHashCodes[i]], levelsHashCodes[i]);
			}
		}

		// Each group panel i takes the status of group i, so there must be no more group panels
		// than groups.
		for(int i = 0; i < levelsGroupPanels.Length; i++)
		{
			levelsGroupPanels[i].UpdateVisuals(GetGroupStatus(i));
			levelsGroupPanels[i].SetSelected(i == groupIndex);
		}

		// The IsGroupCleared flag makes the cleared message appear only the first time a completed
		// group is selected with checkGroupCleared.
		if(checkGroupCleared && GetGroupStatus(groupIndex) == GroupStatus.Completed && !PlayerDataSaveLoad.Instance.IsGroupCleared(groupIndex))
		{
			PlayerDataSaveLoad.Instance.SetGroupCleared(groupIndex);
			MainUIManager.Instance.ShowGroupCleared(true);
		}

		if(playSound)
		{
			SoundManager.Instance.PlayButtonSound();
		}
	}

	public void RefreshCreateOrScanPanel()
	{
		foreach(GameObject levelPanel in createOrScanLevelPanels)
		{
			Destroy(levelPanel);
		}
		createOrScanLevelPanels.Clear();

		bool isLevelCreationMode = GameManager.Instance.isLevelCreationMode;
		createNewLevelButton.SetActive(isLevelCreationMode);
		List<string> levels = isLevelCreationMode ? PlayerDataSaveLoad.Instance.GetLevelsCreated() : PlayerDataSaveLoad.Instance.GetLevelsScanned();
		foreach(string levelString in levels)
		{
			int levelHashCode = levelString.GetHashCode();
			LevelSerializer.LevelDescription levelDescription;
			if(!GameManager.Instance.levelsLoaded.TryGetValue(levelHashCode, out levelDescription))
			{
				levelDescription = LevelSerializer.Deserialize(levelString);
				// A string that fails to parse is skipped and not cached, so it is parsed again on
				// every refresh.
				if(levelDescription == null) continue;
				GameManager.Instance.levelsLoaded[levelHashCode] = levelDescription;
			}

			GameObject levelPanel = Instantiate(levelPanelPrefab);
			levelPanel.transform.SetParent(createOrScanLevelsParent, false);
			levelPanel.GetComponent<LevelPanelUI>().UpdateLevelDescription(levelDescription, levelHashCode);
			createOrScanLevelPanels.Add(levelPanel);
		}
	}

	public void UpdateDeleteLevelPanel(int levelHashCode)
	{
		deleteLevelPanel.UpdateLevelDescription(GameManager.Instance.levelsLoaded[levelHashCode], levelHashCode);
	}

	public void UpdateShareLevelPanel(int levelHashCode)
	{
		shareLevelPanel.UpdateLevelDescription(GameManager.Instance.levelsLoaded[levelHashCode], levelHashCode);
		string levelSerialization = PlayerDataSaveLoad.Instance.GetCreatedLevelSerialization(levelHashCode);
		// An empty created serialization sends the search to the scanned levels, matched by the
		// same hash.
		if(levelSerialization.Length == 0)
		{
			levelSerialization = PlayerDataSaveLoad.Instance.GetLevelsScanned().Find(level => level.GetHashCode() == levelHashCode);
		}
		shareLevelQRCodeImage.texture = QRCodeUtilities.GenerateQRCode(levelSerialization, 5);
	}

	public void UpdateScannedLevelPanel(int levelHashCode)
	{
		scannedLevelPanel.UpdateLevelDescription(GameManager.Instance.levelsLoaded[levelHashCode], levelHashCode);
	}

	public void HandleScannedLevelDescriptionFromQRCode(string qrCodeText)
	{
		LevelSerializer.LevelDescription levelDescription = LevelSerializer.Deserialize(qrCodeText);
		if(levelDescription == null || levelDescription.cu == null)
		{
			MainUIManager.Instance.ShowIncorrectQRCodeMessage();
			return;
		}

		// Keyed by the hash of the exact scanned text, as RefreshCreateOrScanPanel keys the saved
		// string, so the refresh finds this description already cached.
		int levelHashCode = qrCodeText.GetHashCode();
		PlayerDataSaveLoad.Instance.AddNewScannedLevel(qrCodeText);
		GameManager.Instance.levelsLoaded[levelHashCode] = levelDescription;
		RefreshCreateOrScanPanel();
		MainUIManager.Instance.ShowScannedLevel(levelHashCode, levelDescription);
	}

	private GroupStatus GetGroupStatus(int groupIndex)
	{
		int levelsCleared = 0;
		foreach(int levelHashCode in groupsLevelsHashCodes[groupIndex])
		{
			if(PlayerDataSaveLoad.Instance.IsLevelCleared(levelHashCode)) levelsCleared++;
		}
		// A group of 3 with 0 cleared is NotStarted, with 2 Started, and with 3 Completed; groups
		// are never empty, since Awake stores only groups that have levels.
		if(levelsCleared == 0) return GroupStatus.NotStarted;
		return levelsCleared == groupsLevelsHashCodes[groupIndex].Length ? GroupStatus.Completed : GroupStatus.Started;
	}
}
