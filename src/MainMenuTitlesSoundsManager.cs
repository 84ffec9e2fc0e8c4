using UnityEngine;

/// <summary>
/// Methods meant to be called from animation events. A sound plays only while the current page
/// matches playOnPage, so a title animation playing on another page stays silent.
/// </summary>
public class MainMenuTitlesSoundsManager : MonoBehaviour 
{
	//I actually used a script for this to make it easier to call it through an animation
	[SerializeField]
	private MainUIManager.Page playOnPage;

	public void PlayTitleMenuEntranceSound()
	{
		if(GameManager.Instance.currentPage == playOnPage)
		{
			SoundManager.Instance.PlayTitleEntranceSound();
		}
	}

	public void PlayTitleMenuMovementSound()
	{
		if(GameManager.Instance.currentPage == playOnPage)
		{
			SoundManager.Instance.PlayTitleMovementSound();	
		}
	}

	public void PlayInstructionSound()
	{
		if(GameManager.Instance.currentPage == playOnPage)
		{
			SoundManager.Instance.PlayInstructionSound();	
		}
	}
}
