/*
 * A single object, kept across scene loads, plays short clips through one shared effects source
 * and plays looped music and waves through their own sources, checking the sound preference at
 * every call.
 */
using UnityEngine;

/// <summary>
/// Plays the game's clips, only while the sound is enabled. Survives scene loads like GameManager.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance;

	[SerializeField]
	private AudioSource musicSource, wavesSource, effectsSource;
	[SerializeField]
	private AudioClip buttonClip, levelIntroClip, titleEntranceClip, titleMovementClip, instructionClip, frogClip,
		successClip, failedClip, shortJumpClip, longJumpClip, inWaterClip, teleportInClip, teleportOutClip, rewindClip, levelCreationClip;

	void Awake()
	{
		// A second SoundManager, for example in a scene loaded again, destroys its own object, so
		// the first one's sources and clips stay in use.
		if(Instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	public void PlayButtonSound() { PlayEffect(buttonClip); }
	public void PlayLevelIntro() { PlayEffect(levelIntroClip); }
	public void PlayTitleEntranceSound() { PlayEffect(titleEntranceClip); }
	public void PlayTitleMovementSound() { PlayEffect(titleMovementClip); }
	public void PlayInstructionSound() { PlayEffect(instructionClip); }
	public void PlayFrogSound() { PlayEffect(frogClip); }
	public void PlaySuccessSound() { PlayEffect(successClip); }
	public void PlayFailedSound() { PlayEffect(failedClip); }
	public void PlayJumpSound(bool shortJump) { PlayEffect(shortJump ? shortJumpClip : longJumpClip); }
	public void PlayInWaterSound() { PlayEffect(inWaterClip); }
	public void PlayTeleportSound(bool teleportIn) { PlayEffect(teleportIn ? teleportInClip : teleportOutClip); }
	public void PlayRewindSound() { PlayEffect(rewindClip); }
	public void PlayLevelCreation() { PlayEffect(levelCreationClip); }

	public void PlayMainMenuTheme() { PlayLoop(musicSource); }
	public void StopMainMenuTheme() { musicSource.Stop(); }
	public void PlayWaveSound() { PlayLoop(wavesSource); }
	public void StopWaveSound() { wavesSource.Stop(); }

	private void PlayEffect(AudioClip clip)
	{
		if(PlayerPreferences.IsSoundEnabled())
		{
			// PlayOneShot lets effects overlap on the one source instead of cutting each other
			// off.
			effectsSource.PlayOneShot(clip);
		}
	}

	private void PlayLoop(AudioSource source)
	{
		// The isPlaying check stops a call made while the loop runs from restarting it; turning
		// sound off does not stop a playing loop, and in this class only the Stop methods do.
		if(PlayerPreferences.IsSoundEnabled() && !source.isPlaying)
		{
			source.Play();
		}
	}
}
