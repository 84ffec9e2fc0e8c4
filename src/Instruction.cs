/*
 * Per-cube component that shows the cube's instruction as a sprite on its top and runs a popup
 * canvas for choosing it. Button handlers funnel into SetInstruction, which updates the sprite and
 * its rotation, toggles the animator's ShowSprite flag, plays a sound and closes the canvas,
 * clearing LevelManager's selected cube. Teleport cubes reuse the same sprite renderer with a
 * destination and a tint instead of an instruction. Jump and rewind buttons are dimmed and
 * disabled unless the level allows them or the editor is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Fabric.Answers;

/// <summary>
/// Handles animation and UI for setting instructions to cubes in LevelCreation or in game.
/// </summary>
public class Instruction : MonoBehaviour
{
	public CubeInstruction instruction;
	/// <summary>
	/// Non-null keeps the sprite shown in Reset and makes RemoveInstruction do nothing.
	/// </summary>
	public Cube teleportDestination;
	[SerializeField]
	private Sprite arrowSprite, jumpSprite, rewindSprite, uturnSprite, teleportSprite;
	[SerializeField]
	private Color instructionColor;
	[SerializeField]
	private SpriteRenderer topSpriteRenderer;
	[HideInInspector]
	public bool setTPDestinationEditMode;

	// UI
	[SerializeField]
	private GameObject instructionsCanvas;
	[SerializeField]
	private SpriteRenderer jumpButtonSprite, rewindButtonSprite, noInstructionButtonSprite;
	private Animator cubeAnimator, instructionsCanvasAnimator;
	private Color removeInstructionAvailableColor, removeInstructionNotAvailableColor;
	private Button jumpButton, rewindButton, removeInstructionButton;

	void Awake()
	{
		cubeAnimator = GetComponent<Animator>();
		// instructionsCanvas must carry an Animator.
		instructionsCanvasAnimator = instructionsCanvas.GetComponent<Animator>();

		// Init jump and rewind buttons
		jumpButton = jumpButtonSprite.GetComponentInParent<Button>();
		rewindButton = rewindButtonSprite.GetComponentInParent<Button>();
		InitializeJumpAndRewindButtons();

		// Init remove instruction button
		removeInstructionAvailableColor = noInstructionButtonSprite.color;
		// The same colour at 0.2 alpha marks the remove button as unavailable; it starts disabled
		// until ShowInstructionsCanvas finds an instruction set.
		removeInstructionNotAvailableColor = new Color(removeInstructionAvailableColor.r, removeInstructionAvailableColor.g, removeInstructionAvailableColor.b, 0.2f);
		noInstructionButtonSprite.color = removeInstructionNotAvailableColor;
		removeInstructionButton = noInstructionButtonSprite.GetComponentInParent<Button>();
		if(removeInstructionButton != null) noInstructionButtonSprite.GetComponentInParent<Button>().enabled = false;

		// Reset uses Play to jump straight into the target state, so nothing animates when the
		// cube appears.
		Reset();
	}

	public void Reset()
	{
		if(teleportDestination != null || instruction != CubeInstruction.None)
		{
			cubeAnimator.SetBool("ShowSprite", true);
			cubeAnimator.Play("SpriteVisible");
		}
		else
		{
			cubeAnimator.SetBool("ShowSprite", false);
			cubeAnimator.Play("SpriteHidden");
		}
	}

	public void InitializeJumpAndRewindButtons()
	{
		// Initialize transparency based on availability of each instruction
		if(LevelManager.Instance != null)
		{
			Color semiTransparentColor = new Color(1, 1, 1, 0.2f);

			bool jumpAvailable = LevelManager.Instance.jumpAvailable;
			bool rewindAvailable = LevelManager.Instance.rewindAvailable;
			if(GameManager.Instance != null)
			{
				// The editor may place jump and rewind regardless of the level's settings.
				jumpAvailable = jumpAvailable || GameManager.Instance.isLevelCreationMode;
				rewindAvailable = rewindAvailable || GameManager.Instance.isLevelCreationMode;
			}

			jumpButtonSprite.color = jumpAvailable ? Color.white : semiTransparentColor;
			if(jumpButton != null) jumpButton.enabled = jumpAvailable;

			rewindButtonSprite.color = rewindAvailable ? Color.white : semiTransparentColor;
			if(rewindButton != null) rewindButton.enabled = rewindAvailable;
		}
	}

	public void ShowInstruction(bool show)
	{
		// The animator speed stays at 1.5 for every later animation too.
		cubeAnimator.speed = 1.5f;
		cubeAnimator.SetBool("ShowSprite", show);
	}

	// UI
	public void ShowInstructionsCanvas()
	{
		// Child 0 and the CanvasScaler are switched on before the Show animation runs.
		instructionsCanvasAnimator.transform.GetChild(0).gameObject.SetActive(true);
		instructionsCanvasAnimator.GetComponent<CanvasScaler>().enabled = true;
		instructionsCanvasAnimator.SetBool("Show", true);

		bool instructionIsNone = instruction == CubeInstruction.None;
		noInstructionButtonSprite.color = instructionIsNone ? removeInstructionNotAvailableColor : removeInstructionAvailableColor;
		// Removing is offered only when an instruction is set.
		noInstructionButtonSprite.GetComponentInParent<Button>().enabled = !instructionIsNone;

		if(SoundManager.Instance != null) SoundManager.Instance.PlayButtonSound();
	}

	public void HideInstructionsCanvas()
	{
		instructionsCanvasAnimator.SetBool("Show", false);
		// Requires a LevelManager instance, since SetInstruction always ends here.
		LevelManager.Instance.selectedCube = null;
	}

	public void RemoveInstruction()
	{
		// Teleport cubes keep their state.
		if(teleportDestination == null)
		{
			SetInstruction(CubeInstruction.None, true);
		}
	}
	public void SetUpInstruction()
	{
		SetInstruction(CubeInstruction.Up, true);
		// Only the four direction setters log this analytics event.
		LogInstructionSetFromUI();
	}
	public void SetDownInstruction()
	{
		SetInstruction(CubeInstruction.Down, true);
		LogInstructionSetFromUI();
	}
	public void SetRightInstruction()
	{
		SetInstruction(CubeInstruction.Right, true);
		LogInstructionSetFromUI();
	}
	public void SetLeftInstruction()
	{
		SetInstruction(CubeInstruction.Left, true);
		LogInstructionSetFromUI();
	}
	public void SetJumpInstruction()
	{
		SetInstruction(CubeInstruction.Jump, true);
	}
	public void SetRewindInstruction()
	{
		SetInstruction(CubeInstruction.Rewind, true);
	}
	public void SetUturnInstruction()
	{
		SetInstruction(CubeInstruction.Uturn, true);
	}

	public void SetInstruction(CubeInstruction instruction, bool playSound)
	{
		// Choosing the current instruction skips the sprite change and sound but still closes the
		// canvas.
		if(instruction != this.instruction)
		{
			this.instruction = instruction;

			switch(instruction)
			{
				case CubeInstruction.None:
					ShowInstruction(false);
					break;
				case CubeInstruction.Up:
					topSpriteRenderer.sprite = arrowSprite;
					topSpriteRenderer.transform.localRotation = Quaternion.identity;
					ShowInstruction(true);
					break;
				case CubeInstruction.Down:
					topSpriteRenderer.sprite = arrowSprite;
					// The arrow sprite points up by default; other directions rotate it about Z:
					// -180 for down, -90 for right, 90 for left.
					topSpriteRenderer.transform.localRotation = Quaternion.Euler(0,0,-180);
					ShowInstruction(true);
					break;
				case CubeInstruction.Right:
					topSpriteRenderer.sprite = arrowSprite;
					topSpriteRenderer.transform.localRotation = Quaternion.Euler(0,0,-90);
					ShowInstruction(true);
					break;
				case CubeInstruction.Left:
					topSpriteRenderer.sprite = arrowSprite;
					topSpriteRenderer.transform.localRotation = Quaternion.Euler(0,0,90);
					ShowInstruction(true);
					break;
				case CubeInstruction.Jump:
					topSpriteRenderer.sprite = jumpSprite;
					topSpriteRenderer.transform.localRotation = Quaternion.identity;
					ShowInstruction(true);
					break;
				case CubeInstruction.Rewind:
					topSpriteRenderer.sprite = rewindSprite;
					topSpriteRenderer.transform.localRotation = Quaternion.identity;
					ShowInstruction(true);
					break;
				case CubeInstruction.Uturn:
					topSpriteRenderer.sprite = uturnSprite;
					topSpriteRenderer.transform.localRotation = Quaternion.identity;
					ShowInstruction(true);
					break;
			}

			// Play sound
			if(SoundManager.Instance != null && playSound) SoundManager.Instance.PlayInstructionSound();
		}

		// Runs even when the instruction did not change.
		HideInstructionsCanvas();
	}

	public void RemoveTeleportDestination()
	{
		teleportDestination = null;
		// Clears the sprite and restores the instruction tint, but leaves the animator's
		// ShowSprite flag as it is.
		topSpriteRenderer.sprite = null;
		topSpriteRenderer.color = instructionColor;
	}
	public Color GetTeleportColor()
	{
		return topSpriteRenderer.color;
	}
	public void ShowTeleportSprite()
	{
		topSpriteRenderer.transform.localRotation = Quaternion.identity;
		topSpriteRenderer.sprite = teleportSprite;
		// White keeps the teleport sprite untinted until SetTeleportColor changes it.
		topSpriteRenderer.color = Color.white;
		cubeAnimator.SetBool("ShowSprite", true);
	}
	public void SetTeleportColor(Color color)
	{
		// Skips the assignment when the colour already matches.
		if(topSpriteRenderer.color == color) return;
		topSpriteRenderer.color = color;
	}

	private void LogInstructionSetFromUI()
	{
		var level = new Dictionary<string, object>
		{
			{ "Method", "From UI (Direction)" },
		};
		Answers.LogCustom("Set Instruction", level);
	}
}
