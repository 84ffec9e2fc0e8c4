using UnityEngine;
using UnityEngine.UI;
using Fabric.Answers;
using System.Collections.Generic;

/// <summary>
/// Main-menu controller. GameManager.currentPage is the single source of truth for which panel is
/// open; Escape routing and the panel close logic depend on it being kept in step with the
/// animator.
/// </summary>
public class MainUIManager : MonoBehaviour 
{
	public enum Page{MainMenu, StandardLevels, CreatedLevels, ScannedLevels, DeleteLevel, ShareLevel, ScannedSuccessLevel, ExitGame, ShopPanel}

	[SerializeField]
	private Animator mainMenuAnimator;

	[SerializeField]
	private Animator levelsMenusAnimator;

	[SerializeField]
	private Text scanFailedAdditionalCommentText;

	[SerializeField]
	private Text batterySaverMode;

	[SerializeField]
	private GameObject backgroundLevelAndCanvas;

	[SerializeField]
	private Color soundOnColor;
	
	[SerializeField]
	private Color soundOffColor;

	[SerializeField]
	private Sprite soundOnSprite;

	[SerializeField]
	private Sprite soundOffSprite;

	[SerializeField]
	private Image soundSpriteImage;

	public static MainUIManager Instance;
	/// <summary>
	/// Hash codes stored between opening a prompt and confirming it.
	/// </summary>
	private int levelToDeleteHashCode = 0;
	private int levelToShareHashCode = 0;
	private int levelScannedHashCode = 0;
	private PlayerRewind playerRewind;
	
	void Awake()
	{
		Instance = this;

		//Enable the masking
		levelsMenusAnimator.GetComponent<RectMask2D>().enabled = true;

		//We won't make the level play invisible as long as the player is currently rewinding the level
		playerRewind = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerRewind>();

		//We change the sprite of the button if the sound is off
		UpdateSoundSprite();
		
		//We change the on/off button of the battery saver mode
		UpdadeBatterySavingModeButton();
	}
	
	void Start() 
	{		
		//We set the desired page
		switch(GameManager.Instance.currentPage)
		{
		case Page.MainMenu:

			levelsMenusAnimator.Play ("Default");
			break;
			
		case Page.StandardLevels:
			mainMenuAnimator.Play("Default");
			levelsMenusAnimator.Play ("Standard Levels");
			HideBackgroundLevelAndCanvas();
			break;
			
		case Page.CreatedLevels:
		case Page.ScannedLevels:
			mainMenuAnimator.Play("Default");
			levelsMenusAnimator.Play("CreateOrScan Levels");

			//We only show the FB and Twitter links if the player got here through Scan
			if(GameManager.Instance.currentPage == Page.ScannedLevels)
			{
				levelsMenusAnimator.SetBool("ShowFBTwitterLinks", true);
				levelsMenusAnimator.Play("Show FB and Twitter Links");
			}

			//We fetch the saved info on the player
			LevelsInfoManager.Instance.RefreshCreateOrScanPanel();

			HideBackgroundLevelAndCanvas();
			break;
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////

	void Update()
	{
		// timeSinceLevelLoad > 0 ignores a back press carried over from the frame the scene
		// loaded.
		if(Input.GetKeyDown(KeyCode.Escape) && Time.timeSinceLevelLoad > 0) //Check if back button is pressed
        {
        	EscapeButtonClicked(); //Back Button
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////////////

	//Activates/Deactivates the sound
	public void ToggleSound()
	{
		bool soundEnabled = PlayerPreferences.IsSoundEnabled();
		PlayerPreferences.SetSoundEnabled(!soundEnabled);
		UpdateSoundSprite();

		//We start or stop playing the wave sound and the Main Menu theme
		//Even if the sound is activated now, we play it silently, then stop it, for the fade in sound to be shorter 
		if(!soundEnabled)
		{	
			//Play sound
			SoundManager.Instance.PlayButtonSound();
			
			SoundManager.Instance.PlayMainMenuTheme();
			SoundManager.Instance.PlayWaveSound();
		}				
		else
		{
			SoundManager.Instance.StopMainMenuTheme();
			SoundManager.Instance.StopWaveSound();
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////

	//Called by the Play button UI object
	public void PlayButtonClicked()
	{
		//Play sound
		SoundManager.Instance.PlayFrogSound();

		GameManager.Instance.isLevelCreationMode = false;
		GameManager.Instance.isLevelScanMode = false;
		levelsMenusAnimator.SetTrigger("StandardLevels");
		GameManager.Instance.currentPage = Page.StandardLevels;
		// The selected group is read back from the saved preference.
		LevelsInfoManager.Instance.SelectGroup(PlayerPreferences.GetSelectedLevelGroup(), true, false);

		HideBackgroundLevelAndCanvas();
	}
	
	//Called by the Create button UI object
	public void CreateButtonClicked()
	{
		//Play sound
		SoundManager.Instance.PlayFrogSound();

		GameManager.Instance.isLevelCreationMode = true;
		GameManager.Instance.isLevelScanMode = false;
		levelsMenusAnimator.SetTrigger("CreateOrScanLevels");
		GameManager.Instance.currentPage = Page.CreatedLevels;
		LevelsInfoManager.Instance.RefreshCreateOrScanPanel();
		HideBackgroundLevelAndCanvas();
	}
	
	//Called by the Scan button UI object
	public void ScanButtonClicked()
	{
		//Play sound
		SoundManager.Instance.PlayFrogSound();

		GameManager.Instance.isLevelCreationMode = false;
		GameManager.Instance.isLevelScanMode = true;
		levelsMenusAnimator.SetTrigger("CreateOrScanLevels");
		
		//We only show the FB and Twitter links if the player got here through Scan
		levelsMenusAnimator.SetBool("ShowFBTwitterLinks", true);

		GameManager.Instance.currentPage = Page.ScannedLevels;
		LevelsInfoManager.Instance.RefreshCreateOrScanPanel();
		HideBackgroundLevelAndCanvas();
	}

	/////////////////////////////////////////////////////////////////////////////////////

	//Called by the Shop button UI object
	public void ShopButtonClicked()
	{
		//Play sound
		SoundManager.Instance.PlayFrogSound();

		levelsMenusAnimator.SetTrigger("Shop");

		//Cancels the Start of the level that occurs after a few secs if we're already in Standard Levels (should only happen after rewinding)
		CancelInvoke();

		GameManager.Instance.currentPage = Page.ShopPanel;
		HideBackgroundLevelAndCanvas();

		ShopUIManager.Instance.ShopOpen();
	}

	/////////////////////////////////////////////////////////////////////////////////////
	///////////////////////       STANDARD LEVELS        ///////////////////////
	/////////////////////////////////////////////////////////////////////////////////////

	public void ShowGroupCleared(bool show)
	{
		if(show)
		{
			levelsMenusAnimator.Play("Group Cleared");
			// Clears a pending hide so it cannot close the panel again at once.
			levelsMenusAnimator.ResetTrigger("HideGroupCleared");
			
			//Play sound
			SoundManager.Instance.PlaySuccessSound();
		}
		else
		{
			levelsMenusAnimator.SetTrigger("HideGroupCleared");
		}
	}
	
	/////////////////////////////////////////////////////////////////////////////////////
	///////////////////////       CREATE OR SCAN LEVELS        ///////////////////////
	/////////////////////////////////////////////////////////////////////////////////////

	public void CreateNewLevelButtonClicked()
	{
		//In level creation mode, it loads the default level (level with hashcode 0)
		GameManager.Instance.LoadLevel(0);
	}
	
	/////////////////////////////////////////////////////////////////////////////////////
	
	//Displays a message that asks confirmation before deleting
	public void ShowDeletePrompt(int levelHashCode)
	{
		//Play sound
		SoundManager.Instance.PlayButtonSound();
		
		levelToDeleteHashCode = levelHashCode; //We save the hashcode in case the player clicks on Yes
		levelsMenusAnimator.SetBool("ShowDeleteLevelPrompt", true);
		GameManager.Instance.currentPage = Page.DeleteLevel;
		LevelsInfoManager.Instance.UpdateDeleteLevelPanel(levelToDeleteHashCode);
	}
	
	//Called by the (Yes) button of the delete prompt panel
	public void LevelDeleteConfirmed()
	{
		//Play sound
		SoundManager.Instance.PlayButtonSound();
		
		// The creation or scan flag, not the page, decides which store is deleted from.
		if(GameManager.Instance.isLevelCreationMode)
		{
			PlayerDataSaveLoad.Instance.DeleteCreatedLevel(levelToDeleteHashCode);
		}
		else
		{
			PlayerDataSaveLoad.Instance.DeleteScannedLevel(levelToDeleteHashCode);
		}
		levelsMenusAnimator.SetBool("ShowDeleteLevelPrompt", false);
			
		if(GameManager.Instance.isLevelCreationMode)
		{
			GameManager.Instance.currentPage = Page.CreatedLevels;
		}
		else
		{
			GameManager.Instance.currentPage = Page.ScannedLevels;
		}
		LevelsInfoManager.Instance.RefreshCreateOrScanPanel();
	}

	/////////////////////////////////////////////////////////////////////////////////////

	//Displays a message when you click on Share Level
	public void ShowShareLevel(int levelHashCode)
	{
		//Play sound
		SoundManager.Instance.PlayButtonSound();
		
		levelToShareHashCode = levelHashCode; //We save the hashcode in case the player clicks on Share
		levelsMenusAnimator.SetBool("ShowShareLevel", true);
		GameManager.Instance.currentPage = Page.ShareLevel;
		LevelsInfoManager.Instance.UpdateShareLevelPanel(levelToShareHashCode);
	}

	/////////////////////////////////////////////////////////////////////////////////////

	//Displays a message when you load a level from a QR Code
	public void ShowScannedLevel(int levelHashCode, LevelSerializer.LevelDescription levelDescription)
	{
		//Play sound
		SoundManager.Instance.PlaySuccessSound();

		levelScannedHashCode = levelHashCode; //We save the hashcode in case the player clicks on Play
		levelsMenusAnimator.SetBool("ShowScannedLevel", true);
		GameManager.Instance.currentPage = Page.ScannedSuccessLevel;
		LevelsInfoManager.Instance.UpdateScannedLevelPanel(levelScannedHashCode);
		
		//Analytics
		Answers.LogCustom("Level Scanned", new System.Collections.Generic.Dictionary<string, object>
		{
			{ "Level", levelDescription.t + " by " + levelDescription.a },
		});
	}
		
	//Called by the "Play" button of the scanned panel
	public void PlayScannedLevel()
	{		
		GameManager.Instance.currentPage = Page.ScannedLevels;
		GameManager.Instance.LoadLevel(levelScannedHashCode);
	}

	/////////////////////////////////////////////////////////////////////////////////////

	//Called by the "X" button at the top left of each panel (Delete Prompt, Share Panel, Scanned Panel)
	public void HideDeleteOrShareOrScannedPanel()
	{
		//Play sound
		SoundManager.Instance.PlayButtonSound();

		// Any page other than DeleteLevel or ShareLevel is treated as the scanned panel.
		if(GameManager.Instance.currentPage == Page.DeleteLevel)
		{
			levelsMenusAnimator.SetBool("ShowDeleteLevelPrompt", false);
		}
		else if(GameManager.Instance.currentPage == Page.ShareLevel)
		{
			levelsMenusAnimator.SetBool("ShowShareLevel", false);
		}
		else
		{
			levelsMenusAnimator.SetBool("ShowScannedLevel", false);
		}

		//We close the panels
		if(GameManager.Instance.isLevelCreationMode)
		{
			GameManager.Instance.currentPage = Page.CreatedLevels;
		}
		else
		{
			GameManager.Instance.currentPage = Page.ScannedLevels;
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////
	///////////////////////       QR CODE SCAN        ///////////////////////
	/////////////////////////////////////////////////////////////////////////////////////

	public void ShowPhotoScanFailedMessage()
	{
		//Play sound
		SoundManager.Instance.PlayFailedSound();
		
		scanFailedAdditionalCommentText.text = ("Try one more time maybe!").ToUpper();
		levelsMenusAnimator.SetTrigger("ScanFailed");

		Answers.LogCustom("Scan Failed (No QR Code In Photo)", null);
	}

	//When the photo scanning failed because there is no QRCode in the image
	public void ShowImageScanFailedMessage()
	{
		//Play sound
		SoundManager.Instance.PlayFailedSound();

		scanFailedAdditionalCommentText.text = ("Couldn't find the QR code in this image").ToUpper();
		levelsMenusAnimator.SetTrigger("ScanFailed");

		Answers.LogCustom("Scan Failed (No QR Code In Image)", null);
	}

	//When the user has not give permission
	public void ShowNoPermissionMessage()
	{
		//Play sound
		SoundManager.Instance.PlayFailedSound();

		scanFailedAdditionalCommentText.text = ("Please enable the storage permission").ToUpper();
		levelsMenusAnimator.SetTrigger("ScanFailed");

		Answers.LogCustom("Scan Failed (No Permission)", null);
	}

	//When the QRCode does not represent a level
	public void ShowIncorrectQRCodeMessage()
	{
		//Play sound
		SoundManager.Instance.PlayFailedSound();
		
		scanFailedAdditionalCommentText.text = ("This QR Code is not a level").ToUpper();
		levelsMenusAnimator.SetTrigger("ScanFailed");

		Answers.LogCustom("Scan Failed (Wrong QR Code)", null);
	}

	/////////////////////////////////////////////////////////////////////////////////////
	
	//Called by the "Facebook" button
	public void FacebookLink()
	{
		GameManager.Instance.FacebookLink();
	}

	//Called by the "Twitter" button
	public void TwitterLink()
	{
		GameManager.Instance.TwitterLink();
	}

	//Called by the "Share app" button
	public void ShareLevel()
	{
		GameManager.Instance.ShareLevel();
	}
	
	/////////////////////////////////////////////////////////////////////////////////////

	//We called a Java function that opens a QR Code Camera
	public void RequestPhoto()
	{
		//Play sound
		SoundManager.Instance.PlayButtonSound();

		//We close the message box
		levelsMenusAnimator.Play("Hide Scan Failed");

		//We make a call to the Android plugin to scan a QRCode for a level
		AndroidActivities.Instance.RequestPhoto();

		Answers.LogCustom("Try Scan From Photo", null);
	}

	/////////////////////////////////////////////////////////////////////////////////////
		
	public void ChosePhoto()
	{
		//Play sound
		SoundManager.Instance.PlayButtonSound();

		//We close the message box
		levelsMenusAnimator.Play("Hide Scan Failed");

		//We make a call to the Android plugin to scan a QRCode for a level
		AndroidActivities.Instance.ChosePhoto();

		Answers.LogCustom("Try Scan From Image", null);
	}

	/////////////////////////////////////////////////////////////////////////////////////
	///////////////////////       EXIT PANEL        ///////////////////////
	/////////////////////////////////////////////////////////////////////////////////////

	public void ShowExitGamePanel()
	{
		//Play sound
		SoundManager.Instance.PlayButtonSound();

		GameManager.Instance.currentPage = Page.ExitGame;
		levelsMenusAnimator.SetBool("ShowExitGamePanel", true);
	}

	/////////////////////////////////////////////////////////////////////////////////////

	public void HideExitGamePanel()
	{
		//Play sound
		SoundManager.Instance.PlayButtonSound();

		GameManager.Instance.currentPage = Page.MainMenu;
		levelsMenusAnimator.SetBool("ShowExitGamePanel", false);
	}

	/////////////////////////////////////////////////////////////////////////////////////

	//Exits the game after showing the exit panel
	public void ExitGame()
	{
		Application.Quit();
	}
	/////////////////////////////////////////////////////////////////////////////////////
	///////////////////////       PREFERENCES        ///////////////////////
	/////////////////////////////////////////////////////////////////////////////////////

	public void ToggleBatterySavingMode()
	{
		//Play sound
		SoundManager.Instance.PlayButtonSound();

		//We get the opposite
		bool newBatterySavingMode = !PlayerPreferences.IsBatterySavingModeOn();

		//We save the player's pref
		PlayerPreferences.SetBatterySavingMode(newBatterySavingMode);

		//We change the button's label
		UpdadeBatterySavingModeButton();

		//We update the frame rate
		BatteryModeManager.Instance.SetBatterySavingMode(newBatterySavingMode);
	}

	/////////////////////////////////////////////////////////////////////////////////////

	public void EscapeButtonClicked()
	{
		//If the player can perform the back action in sub-panels
		if(GameManager.Instance.currentPage == Page.DeleteLevel || GameManager.Instance.currentPage == Page.ShareLevel || GameManager.Instance.currentPage == Page.ScannedSuccessLevel)
		{
			HideDeleteOrShareOrScannedPanel();
		}
		else if(GameManager.Instance.currentPage == Page.MainMenu)
		{
			ShowExitGamePanel();
		}
		else if(GameManager.Instance.currentPage == Page.ExitGame)
		{
			HideExitGamePanel();
		}
		else //If not, we perform a Back action
		{
			//Play sound
			SoundManager.Instance.PlayButtonSound();
			
			//We show the background level
			ShowBackgroundLevelAndCanvas();
			
			if(GameManager.Instance.currentPage == Page.StandardLevels)
			{
				levelsMenusAnimator.ResetTrigger("StandardLevels");
			}
			else if(GameManager.Instance.currentPage == Page.ScannedLevels || GameManager.Instance.currentPage == Page.CreatedLevels)
			{
				levelsMenusAnimator.ResetTrigger("CreateOrScanLevels");
				levelsMenusAnimator.SetBool("ShowFBTwitterLinks", false);
			}
			else if(GameManager.Instance.currentPage == Page.ShopPanel)
			{
				levelsMenusAnimator.ResetTrigger("Shop");

				//We revert the player's color to what it was before going into the shop panel IF it has changed
				bool isNewColor = ShopUIManager.Instance.HasPlayerColorChangedSinceShopOpen();
				// The saved color is reapplied; the flags only pass through whether it differs
				// from the color at shop opening.
				GameManager.Instance.SetPlayerColor(PlayerDataSaveLoad.Instance.GetPlayerColor(), isNewColor, isNewColor);

				//We wait for the changement of color (it sometimes takes a bit of time and we don't want it to blink)
				Invoke("DeactivateFilmingForForShop", 0.25f);
			}

			//We show the level again, and the label
			levelsMenusAnimator.SetTrigger("MainMenu");
			GameManager.Instance.currentPage = Page.MainMenu;
			
			//We move the level to the parent a bit after the UI appears, to make the transition better
			//Only if the background level isn't displayed, because if it is, the level will start to play immediately
			if(playerRewind.transform.position == Vector3.zero)
			{
				GameManager.Instance.StartBackgroundLevel(0.5f);
			}
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////

	//Will be called a bit after so the color has the time to change (else it looks weird)
	void DeactivateFilmingForForShop()
	{
		ShopUIManager.Instance.DeactivateFilmingForForShop();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
		
	//We wait for any possible rewind to end before hiding for good the level
	void HideBackgroundLevelAndCanvas()
	{
		// 0.3 s delay lets the menu transition cover the level before it is deactivated.
		Invoke("HideBackgroundLevelAndCanvasActual", 0.3f);
	}
	
	//We deactivate the Level and the Canvas GameObject so it no longer trigger the UI events
	void HideBackgroundLevelAndCanvasActual()
	{	
		// Retries every 0.6 s until the rewind ends, because disabling mid-rewind would freeze it.
		if(playerRewind.currentlyRewinding)
		{
			Invoke("HideBackgroundLevelAndCanvasActual", 0.6f);
		}
		else
		{
			backgroundLevelAndCanvas.SetActive(false);
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	
	//If not yet done, we start the level back again (does nothing if the player is currently Rewinding)
	//We also toggle the main menu animation from text to credits
	void ShowBackgroundLevelAndCanvas()
	{
		//We cancel any "HideBackgroundLevelAndCanvasActual" call 
		CancelInvoke();
		
		//We display the level and the label
		backgroundLevelAndCanvas.SetActive(true);
		
		//We make sure the we show the text first
		mainMenuAnimator.Play("Default");
		
		//We find all the cubes on scene
		Cube[] allCubes = LevelManager.Instance.GetAllCubesArray();
		int allCubesCount = allCubes.Length;
		for(int i = 0; i < allCubesCount; i++)
		{
			//We play the animation for it
			Animator animator = allCubes[i].GetComponent<Animator>();
			// The cubes may have been hidden by a level start, so their sprites are forced visible
			// instantly.
			animator.SetBool("ShowSprite", true);
			animator.Play("SpriteVisible");
		}
	}

	/////////////////////////////////////////////////////////////////////////////////////
		
	//Updates the sprite and colors of the Sound Button
	void UpdateSoundSprite()
	{
		bool isSoundEnabled = PlayerPreferences.IsSoundEnabled();
		soundSpriteImage.sprite = isSoundEnabled ? soundOnSprite : soundOffSprite;
		soundSpriteImage.color = isSoundEnabled ? soundOnColor : soundOffColor;
	}
	
	//Updates the on/off button of the battery saver mode
	void UpdadeBatterySavingModeButton()
	{
		batterySaverMode.text = (PlayerPreferences.IsBatterySavingModeOn() ? "BATTERY\nSAVER: ON" : "BATTERY\nSAVER: OFF");
	}

	/////////////////////////////////////////////////////////////////////////////////////
}
