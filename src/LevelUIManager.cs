using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Fabric.Answers;

/// <summary>
/// In-level HUD controller: shows success and failure messages, drives the start/retry animator and
/// gates the solution behind a rewarded ad. Static Instance is overwritten by whichever copy wakes
/// last.
/// </summary>
public class LevelUIManager : MonoBehaviour 
{
	public static LevelUIManager Instance;

	[SerializeField]
	private Text upperText;

	[SerializeField]
	private Image shareButton;

	[SerializeField]
	private Text levelTitleText;

	[SerializeField]
	private Text levelAuthorText;

	[SerializeField]
	private Text byText;

	[SerializeField]
	private Color upperTextPositiveColor;

	[SerializeField]
	private Color upperTextNegativeColor;

	private Animator animator;
	private InputField titleInputField;
	private InputField authorInputField;
	/// <summary>
	/// Open/closed state of the "watch an ad?" box; it flips on each button press so a second press
	/// closes it.
	/// </summary>
	private bool watchSolution = false;
	
	void Awake()
	{
		// Assigned in Awake so other scripts can reach Instance from their own Start, which runs
		// later.
		Instance = this;
		animator = GetComponent<Animator>();
		// The title and author Text components must sit on the same objects as their InputFields,
		// or these lookups return null and the later .enabled accesses throw.
		titleInputField = levelTitleText.GetComponent<InputField>();
		authorInputField = levelAuthorText.GetComponent<InputField>();
	}
		
	void Start() 
	{
		if(GameManager.Instance != null)
		{
			//We disable the watch solution button if the level created has no solution
			if(GameManager.Instance.isLevelCreationMode && (GameManager.Instance.currentLevelDescription == null || GameManager.Instance.currentLevelDescription.i == 0))
			{
				// Hidden straight away with Play so the button never animates in before
				// disappearing.
				animator.SetBool("LevelHasASolution", false);
				animator.Play("Solution Button Hidden");
			}
			else
			{
				animator.SetBool("LevelHasASolution", true);
			}

			// Both branches below assume GameManager exists; when it is missing, the animator
			// keeps its editor defaults.
			if(!GameManager.Instance.isLevelCreationMode) //We don't disable if it's level creation mode because the "Default" antimation state already uses the right parameters
			{
				animator.Play("Default"); //Since we're not in the creation mode, we make sure it's set to the default animation (not retry)
				titleInputField.enabled = false;
				authorInputField.enabled = false;

				//If it's not from a QR Code image, we don't set the level author
				if(!GameManager.Instance.isLevelScanMode)
				{
					// Standard levels show no author, so UpdateLevelTitleAndAuthor skips the
					// author text while it is inactive.
					levelAuthorText.gameObject.SetActive(false);
					byText.gameObject.SetActive(false);
					
					//If it's the first time the player is playing, we show the tutorial panel
					if(!PlayerPreferences.IsTutorialDone())
					{
						animator.SetBool("ShowTutorial", true);

						if(SoundManager.Instance != null)
						{
							SoundManager.Instance.PlayFrogSound();
						}
					}
				}
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////////////////////////

	//We change the title and author's name of the level, and update the InputFields in case they enable/disable
	public void UpdateLevelTitleAndAuthor()
	{
		// The input field is only written while enabled; outside creation mode only the plain Text
		// changes.
		if(titleInputField.enabled)
		{
			titleInputField.text = LevelManager.Instance.levelTitle.ToUpper();
		}
		levelTitleText.text = LevelManager.Instance.levelTitle.ToUpper();
		levelTitleText.horizontalOverflow = HorizontalWrapMode.Wrap;
		
		if(levelAuthorText.gameObject.activeSelf)
		{
			if(authorInputField.enabled)
			{
				authorInputField.text = LevelManager.Instance.levelAuthor.ToUpper();
			}
			levelAuthorText.text = LevelManager.Instance.levelAuthor.ToUpper();
			levelAuthorText.horizontalOverflow = HorizontalWrapMode.Wrap;
		}
	}

	///////////////////////////////////////////////////////////////////////////////////////////////

	public void LevelMainButtonPressed()
	{
		// The same button both starts and retries, depending on LevelManager.levelStarted.
		if(!LevelManager.Instance.levelStarted)
		{
			LevelManager.Instance.StartLevel();
			animator.SetTrigger("Start"); //For the animation

			//In case there's still a watch solution message displayed
			HideWatchAdMessage();
		}
		else //if the level has already started, we retry the level
		{
			LevelManager.Instance.RetryLevel();
			animator.SetTrigger("Retry"); //For the animation
			
			// Needed because a success comment can still be visible when retrying in test mode.
			animator.SetTrigger("HideComment"); //Just in case the level has succeeded but we are still in Test Mode, and we want to rewind 
		}

		//Play sound
		if(SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayButtonSound();
		}
	}

	///////////////////////////////////////////////////////////////////////////////////////////////

	//The text that appears for a small amount of time to notify the user
	//We have to use SetTrigger to set the animations values
	public void LevelCleared()
	{
		if(GameManager.Instance != null)
		{
			bool isLevelCreationMode = GameManager.Instance.isLevelCreationMode; 
			// Creation mode reads "SHARE!" at size 150 and the share button appears; otherwise it
			// reads "WELL DONE!" at 114.
			upperText.text = (isLevelCreationMode ? "Share!" : "Well done!").ToUpper();
			upperText.fontSize = isLevelCreationMode ? 150 : 114;
			upperText.color = upperTextPositiveColor;
			
			shareButton.gameObject.SetActive(isLevelCreationMode);

			animator.SetTrigger("ShowComment");

			//If it's a creation or a scan level, we don't show the next level button (there's a share button instead)
			if(!GameManager.Instance.isLevelCreationMode && !GameManager.Instance.isLevelScanMode)
			{
				animator.SetTrigger("ShowNextLevelButton");
			}

			//Play sound
			if(SoundManager.Instance != null)
			{
				SoundManager.Instance.PlaySuccessSound();
				SoundManager.Instance.PlayFrogSound();
			}
		}
	}

	//Shown when you try to rewind and you can't
	public void RewindError()
	{
		// Every failure message hides the share button, since a success message may have shown it
		// earlier.
		upperText.text = ("Can't rewind").ToUpper();
		upperText.color = upperTextNegativeColor;
		upperText.fontSize = 114;

		shareButton.gameObject.SetActive(false);
		
		animator.SetTrigger("ShowComment");

		//Play sound
		if(SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayFailedSound();
		}
	}

	/// <summary>
	/// Unlike the other failure messages, this one plays no failed sound.
	/// </summary>
	public void OutOfLevel()
	{
		upperText.text = ("In the\nwater!").ToUpper();
		upperText.color = upperTextNegativeColor;
		upperText.fontSize = 114;

		shareButton.gameObject.SetActive(false);

		animator.SetTrigger("ShowComment");
	}
		
	public void SomeCubesMissed()
	{
		// Smaller font (93) so the two-line text fits.
		upperText.text = ("You missed\n" + "some platforms!").ToUpper();
		upperText.color = upperTextNegativeColor;
		upperText.fontSize = 93;

		shareButton.gameObject.SetActive(false);

		animator.SetTrigger("ShowComment");

		//Play sound
		if(SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayFailedSound();
		}
	}

	///////////////////////////////////////////////////////////////////////////////////////////////

	//Go to the next level
	public void GoToNextLevel()
	{
		//We save the player's solution every time we go to the next level
		PlayerSolutionSaver.SavePlayerSolution(); 

		//We load the next level
		if(LevelManager.Instance.nextLevelHashCode != 0)
		{
			GameManager.Instance.LoadLevel(LevelManager.Instance.nextLevelHashCode); 
		}
		else //If there's no next level, we go back to Menu Mode
		{
			GameManager.Instance.EscapeButtonClicked();
		}

		//Play sound
		if(SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayButtonSound();
		}
	}

	///////////////////////////////////////////////////////////////////////////////////////////////

	//Resets the current level
	public void ClearInstructions()
	{
		LevelManager.Instance.ClearInstructions();

		//Play sound
		if(SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayButtonSound();
		}
	}

	///////////////////////////////////////////////////////////////////////////////////////////////

	//Tells the animator to stop showing the tutorial
	public void HideTutorial()
	{
		animator.SetBool("ShowTutorial", false);

		//Tells the game that the player has seen the tutorial
		PlayerPreferences.SetTutorialDone();
		
		//Play sound
		if(SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayButtonSound();
		}
	}

	///////////////////////////////////////////////////////////////////////////////////////////////

	public void LevelAuthorChanged(string authorName)
	{
		//We save the author name so it'll be pre-filled for future created levels
		if(authorName.Length == 0)
		{
			authorName = PlayerPreferences.GetAuthorName();

			if(authorName.Length == 0) //Of even after getting the pref, it's still empty
			{
				authorName = "Anonymous";
			}
		}
		else //The player has written a new name
		{
			PlayerPreferences.SetAuthorName(authorName);
		}

		//We display the author in CAPS
		authorInputField.text = authorName.ToUpper();
		levelAuthorText.horizontalOverflow = HorizontalWrapMode.Wrap;
		// The raw casing is stored, and only the display is upper-cased.
		LevelManager.Instance.levelAuthor = authorName;

		//The level changed so we'll have to save it
		LevelManager.Instance.levelCreatedByPlayerBasicInfoWasModified = true;
	}

	///////////////////////////////////////////////////////////////////////////////////////////////

	public void LevelTitleChanged(string levelTitle)
	{
		// An empty title becomes "My puzzle"; unlike the author name, titles are not saved as a
		// preference.
		if(levelTitle.Length == 0)
		{
			levelTitle = "My puzzle"; //Default level name if you didn't input anything
		}

		//We display the title in CAPS
		titleInputField.text = levelTitle.ToUpper();
		levelTitleText.horizontalOverflow = HorizontalWrapMode.Wrap;
		LevelManager.Instance.levelTitle = levelTitle;

		//The level changed so we'll have to save it
		LevelManager.Instance.levelCreatedByPlayerBasicInfoWasModified = true;
	}

	///////////////////////////////////////////////////////////////////////////////////////////////

	public void LevelLostItsSolution()
	{
		// Only clears the flag; the button hides through the animator's transitions.
		animator.SetBool("LevelHasASolution", false);
	}

	///////////////////////////////////////////////////////////////////////////////////////////////

	//Called by the "Watch Solution" button
	public void WatchSolutionButtonClicked()
	{
		//If it's a level from the player, we automatically show it
		//If the player has already watched a complete ad; we automatically show it
		if((GameManager.Instance.isLevelCreationMode && LevelManager.Instance.levelCreatedByPlayerHasASolution) || PlayerDataSaveLoad.Instance.CanSeeSolutionWithoutAd())
		{
			ShowSolution();

			//Analytics
			if(!GameManager.Instance.isLevelCreationMode)
			{
				if(!GameManager.Instance.isLevelScanMode)
				{
					Answers.LogCustom("Solution Viewed Without Ad", new System.Collections.Generic.Dictionary<string, object>
					{
						{ "Level", GameManager.Instance.currentLevelDescription.t },
					});
				}
				else
				{
					Answers.LogCustom("Solution Viewed Without Ad", new System.Collections.Generic.Dictionary<string, object>
					{
						{ "Level", GameManager.Instance.currentLevelDescription.t + " by " + GameManager.Instance.currentLevelDescription.a },
					});
				}
			}
		}
		else 
		{
			//We toggle so the player can give up
			watchSolution = !watchSolution;

			//We open the message box
			animator.SetBool("ShowWatchAd", watchSolution);
			
			//In case the ad failed to show before...
			if(!watchSolution)
			{
				animator.SetTrigger("HideCantShowAd");
			}
		}

		//Play sound
		if(SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayButtonSound();
		}
	}

	//When we cancel the ad option
	public void HideWatchAdMessage()
	{
		watchSolution = false;

		//We close the message box
		animator.SetBool("ShowWatchAd", false);
		animator.SetTrigger("HideCantShowAd");
	}

	//Called by the (Yes Button) of the panel that ask if you want to see the ad
	public void WatchAd()
	{
		// The placement id "rewardedVideo" must match the one set up in the Unity Ads dashboard.
		if(Advertisement.IsReady("rewardedVideo"))
		{
			ShowOptions opts = new ShowOptions();
			opts.resultCallback = HandleShowResultRewardedAd;
			Advertisement.Show("rewardedVideo", opts);

			//We close the message box
			HideWatchAdMessage();
		}
		else
		{
			animator.SetTrigger("CantShowAd");

			//Analytics
			Answers.LogCustom("Can't Show Ad", null);
		}
	}

	//Implementation of code to execute when a rewarded ad is finished
	void HandleShowResultRewardedAd(ShowResult result)
	{
		// Only Finished gives the solution. Skipped does nothing, and Failed logs the failure and
		// plays the failed sound.
		switch (result)
		{
		case ShowResult.Finished: //The rewarded ad has been watched completely; we give the reward to the player here
			ShowSolution();

			//Analytics
			if(!GameManager.Instance.isLevelScanMode)
			{
				Answers.LogCustom("Rewarded Ad Viewed", new System.Collections.Generic.Dictionary<string, object>
				{
					{ "Level", GameManager.Instance.currentLevelDescription.t },
				});
			}
			else
			{
				Answers.LogCustom("Rewarded Ad Viewed", new System.Collections.Generic.Dictionary<string, object>
				{
					{ "Level", GameManager.Instance.currentLevelDescription.t + " by " + GameManager.Instance.currentLevelDescription.a },
				});
			}
			break;
		case ShowResult.Skipped:

			//No analitics, or reward because the player skipped the ad

			break;
		case ShowResult.Failed: 

			//Analytics
			if(!GameManager.Instance.isLevelScanMode)
			{
				Answers.LogCustom("Rewarded Ad Failed", new System.Collections.Generic.Dictionary<string, object>
				{
					{ "Level", GameManager.Instance.currentLevelDescription.t },
				});
			}
			else
			{
				Answers.LogCustom("Rewarded Ad Failed", new System.Collections.Generic.Dictionary<string, object>
				{
					{ "Level", GameManager.Instance.currentLevelDescription.t + " by " + GameManager.Instance.currentLevelDescription.a },
				});
			}

			//Play sound
			if(SoundManager.Instance != null)
			{
				SoundManager.Instance.PlayFailedSound();
			}

			break;
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////
	///////////////////////       LEVEL EDITOR        ///////////////////////
	//////////////////////////////////////////////////////////////////////////////////////

	//We ask the LevelEditorUIManager to open the Share Level panel
	//Called by the "Save/Share" button
	public void ShareLevel()
	{
		LevelEditorUIManager.Instance.ShowShareLevelPanel();
	}

	//////////////////////////////////////////////////////////////////////////////////////
	///////////////////////       AD MANAGEMENT        ///////////////////////
	//////////////////////////////////////////////////////////////////////////////////////

	//Shows the level solution (we reached or rewarded ad)
	void ShowSolution()
	{
		LevelManager.Instance.ShowLevelSolution();

		//Play sound
		if(SoundManager.Instance != null)
		{
			SoundManager.Instance.PlayFrogSound();
		}
	}
}
