/*
 * Drives the level editor's on-screen controls. Tool buttons fire an animator trigger and hand the
 * tool to LevelEditorManager, counter texts show piece counts, and a share panel shows a QR code
 * of the saved level. It becomes the static Instance only when GameManager is absent or in level
 * creation mode; otherwise Awake deactivates its GameObject and Instance stays unassigned. Its own
 * animator and the level UI canvas animator are kept opposite through their HideAll bools.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelEditorUIManager : MonoBehaviour 
{
	public static LevelEditorUIManager Instance;

	[SerializeField]
	private Text teleportersNumberText;
	[SerializeField]
	private Text cubesNumberText;
	[SerializeField]
	private Text fallingCubesNumberText;
	[SerializeField]
	private Image shareLevelPanelBackground;
	[SerializeField] 
	private LevelPanelUI shareLevelPanelUI;
	[SerializeField] 
	private RawImage qrCodeImage;
	[SerializeField] 
	private Animator levelUIcanvasAnimator;

	
	private Animator myAnimator;

	private Color jumpOrRewindDefaultColor;

    private void Awake()
    {
        // A missing GameManager still takes the else branch, so the editor UI comes up without
        // one.
        if (GameManager.Instance != null && !GameManager.Instance.isLevelCreationMode)
        {
            gameObject.SetActive(false);

        }
        else
        {
            Instance = this;
            myAnimator = GetComponent<Animator>();
            // Play jumps the canvas straight to its hidden state, and the bool keeps it there, so
            // the gameplay level UI starts hidden.
            levelUIcanvasAnimator.Play("Hide All");
            levelUIcanvasAnimator.SetBool("HideAll", true);
            GetComponent<RectMask2D>().enabled = true;
        }
    }

    public void ToggleMode()
	{
		// Toggles first and then reads levelEditMode, so both animators follow the new mode: in
		// edit mode this panel shows and the level canvas hides, and the reverse otherwise.
		LevelEditorManager.Instance.ToggleMode();

		bool newMode = LevelEditorManager.Instance.levelEditMode;
		myAnimator.SetBool("HideAll", !newMode);
		levelUIcanvasAnimator.SetBool("HideAll", newMode);

		if(SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}
	}

	public void DefaultCubeSelected()
	{
		// Every tool handler keeps this order: animator trigger, then the tool set on
		// LevelEditorManager, then a click sound only if a SoundManager exists.
		myAnimator.SetTrigger("DefaultCube");
		LevelEditorManager.Instance.SetCurrentTool(LevelEditorTool.DefaultCube);

		if(SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}
	}

	public void FallingCubeSelected()
	{
		myAnimator.SetTrigger("FallingCube");
		LevelEditorManager.Instance.SetCurrentTool(LevelEditorTool.FallingCube);

		if(SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}
	}

	public void TeleportSelected()
	{
		myAnimator.SetTrigger("Teleport");
		LevelEditorManager.Instance.SetCurrentTool(LevelEditorTool.Teleport);

		if(SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}
	}

	public void EndCubeSelected()
	{
		myAnimator.SetTrigger("EndCube");
		LevelEditorManager.Instance.SetCurrentTool(LevelEditorTool.EndCube);

		if(SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}
	}

	public void DeleteSelected()
	{
		myAnimator.SetTrigger("Delete");
		LevelEditorManager.Instance.SetCurrentTool(LevelEditorTool.Delete);

		if(SoundManager.Instance)
		{
			SoundManager.Instance.PlayButtonSound();
		}
	}

	public void UpdateTeleportersNumberText(int teleportersNumber)
	{
		UpdateCounterText(teleportersNumberText, teleportersNumber);
	}

	public void UpdateCubesNumberText(int cubesNumber)
	{
		UpdateCounterText(cubesNumberText, cubesNumber);
	}

	public void UpdateFallingCubesNumberText(int fallingCubesNumber)
	{
		UpdateCounterText(fallingCubesNumberText, fallingCubesNumber);
	}

	public void ShowShareLevelPanel()
	{
		// Saves before reading the serialization so the QR code holds the current edits; an empty
		// serialization leaves the panel closed.
		GameManager.Instance.SaveCreatedLevel();
		string levelSerialization = PlayerDataSaveLoad.Instance.GetCreatedLevelSerialization(GameManager.Instance.currentLevelHashCode);
		if(levelSerialization.Length > 0)
		{
			shareLevelPanelUI.UpdateLevelDescription(GameManager.Instance.currentLevelDescription, GameManager.Instance.currentLevelHashCode);
			qrCodeImage.texture = QRCodeUtilities.GenerateQRCode(levelSerialization, 5);
			myAnimator.SetBool("ShareLevelVisible", true);
		}
	}

	public void HideShareLevelPanel()
	{
		myAnimator.SetBool("ShareLevelVisible", false);
	}

	public bool IsShareLevelPanelOpen()
	{
		return shareLevelPanelBackground.enabled;
	}

	public void FacebookLink()
	{
		GameManager.Instance.FacebookLink();
	}

	public void TwitterLink()
	{
		GameManager.Instance.TwitterLink();
	}

	public void ShareLevel()
	{
		GameManager.Instance.ShareLevel();
	}

	private void UpdateCounterText(Text counterText, int count)
	{
		counterText.text = count.ToString();

		// A count of 0 shows in red; any other count, negatives included, shows in white.
		counterText.color = (count == 0) ? Color.red : Color.white;
	}
}
