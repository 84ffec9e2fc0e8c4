/*
 * Renders one level's card. UpdateLevelDescription stores the description and hash code, then sets
 * the title, author, feature icons, buttons and colors from saved progress and the current
 * GameManager mode. It then calls CreateLevelDescription to draw a scaled top-down preview from
 * pooled Image lists for cubes, falling cubes and teleporters. InitializeLevelPreviewImages hides
 * those images, rewinds the pool cursors and resets the scales that the build step multiplies by
 * scaleCorrection. Clicks go to GameManager and MainUIManager with the stored hash code.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelPanelUI : MonoBehaviour 
{
	[SerializeField]
	private Text levelTitleText;
	[SerializeField]
	private Text levelAuthorText;
	[SerializeField]
	private Image teleportImage;
	[SerializeField]
	private Image jumpImage;
	[SerializeField]
	private Image fallingCubeImage;
	[SerializeField]
	private Image rewindImage;
	[SerializeField]
	private Button deleteButton;
	[SerializeField]
	private Button shareButton;
	[SerializeField]
	private Image waterBackground;
	[SerializeField]
	private Image waterLilyLittleImage;
	[SerializeField]
	private Image waterLilyLargeImage;
	[SerializeField]
	private Image cubeStartImage;
	[SerializeField]
	private Image cubeEndImage;
	[SerializeField]
	private List<Image> cubeImages;
	[SerializeField]
	private List<Image> fallingCubeImages;
	[SerializeField]
	private List<Image> teleportersImages;
	[SerializeField]
	private Image backgroundImage;
	[SerializeField]
	private Image roundBackground;
	[SerializeField]
	private Color levelClearedColor;
	[SerializeField]
	private Color levelLockedColor;
	[SerializeField]
	private Color levelUnlockedColor;
	[SerializeField]
	private Color levelUnlockedWaterColor;

	// Number of pixels for one unit
	private int oneUnitInPixels = 40;
	// This is the default grid size for this UI element
	// For example if the level has more than defaultGridSize units of length or width this UI level
	//description will be downscaled to be displayed correctly
	private int defaultGridSize = 7;
	/// <summary>
	/// Below 1 when the level exceeds defaultGridSize, otherwise 1; CreateLevelDescription sets it
	/// for each preview.
	/// </summary>
	private float scaleCorrection = 1f;
	// Coordinates of center of grid of a UI level description
	private Vector3 levelCenter = Vector3.zero;
	// This is an auxiliary vector to use when calculating relative position
	private Vector3 relativePosition = Vector3.zero;
	/// <summary>
	/// Pool cursors: the next unused image in each list, rewound to zero for each preview.
	/// </summary>
	private int cubeImageAvailableIndex;
	private int fallingCubeImageAvailableIndex;
	private int teleportersImageAvailableIndex;
	/// <summary>
	/// Pool sizes are read before each preview, so clones added during a preview only count as free
	/// slots in the next one.
	/// </summary>
	private int cubeImagesNumber;
	private int fallingCubeImagesNumber;
	private int teleportersImagesNumber;
	private Vector3 teleportImageDefaultScale = new Vector3(0.7f, 0.7f, 0.7f);
	private Vector3 vector3One = new Vector3(1f, 1f, 1f);
	/// <summary>
	/// White at alpha 50/255, which dims a feature icon whose flag is not 1.
	/// </summary>
	private Color gameplayElementNotPresent = new Color(1f, 1f, 1f, 50f / 255f);
	private Color white = new Color(1f, 1f, 1f, 1f);
	private int levelHashCode;
	/// <summary>
	/// Kept so that OnEnable can replay the right animation after the card was inactive.
	/// </summary>
	private bool playPlayMeAnimation;
	private Color roundBackgroundLockedOrClearedColor;

	private LevelSerializer.LevelDescription levelDescription;
	private Animator animator;

	void Awake()
	{
		animator = GetComponent<Animator>();
		// Locked or cleared round background: levelLockedColor at 75% per channel and fully
		// opaque; for example (0.4, 0.4, 0.4) gives (0.3, 0.3, 0.3, 1).
		roundBackgroundLockedOrClearedColor = new Color(0.75f * levelLockedColor.r, 0.75f * levelLockedColor.g, 0.75f * levelLockedColor.b, 1f);
	}

	void OnEnable()
	{
		if(animator != null)
		{
			// Reapplies the state chosen in UpdateLevelDescription, which skips Play while the
			// animator's object is inactive or the animator is disabled.
			animator.Play(playPlayMeAnimation ? "PlayMe" : "Default");
		}
	}

	public void UpdateLevelDescription(LevelSerializer.LevelDescription levelDescription, int levelHashCode)
	{
		this.levelDescription = levelDescription;
		this.levelHashCode = levelHashCode;

		// A null description is stored as is and leaves every visual unchanged; LoadLevel then
		// does nothing.
		if(levelDescription != null)
		{
			bool isLevelCreationMode = GameManager.Instance.isLevelCreationMode;
			bool isLevelScanMode = GameManager.Instance.isLevelScanMode;
			bool isLevelCreationOrScanModes = isLevelCreationMode || isLevelScanMode;

			levelTitleText.text = levelDescription.t.ToUpper();
			levelAuthorText.enabled = isLevelCreationOrScanModes;
			if (isLevelCreationOrScanModes)
			{
				levelAuthorText.text = "BY\n" + levelDescription.a.ToUpper();
			}
			teleportImage.color = (levelDescription.tp == 1) ? white : gameplayElementNotPresent;
			jumpImage.color = (levelDescription.j == 1) ? white : gameplayElementNotPresent;
			fallingCubeImage.color = (levelDescription.f == 1) ? white : gameplayElementNotPresent;
			rewindImage.color = (levelDescription.r == 1) ? white : gameplayElementNotPresent;

			// Share, delete and scanned-success pages, or any scene with a LevelEditorManager,
			// show the card read-only: both buttons are hidden and its own Button is disabled.
			bool isShareScreen = GameManager.Instance.currentPage == MainUIManager.Page.ShareLevel ||
				GameManager.Instance.currentPage == MainUIManager.Page.DeleteLevel ||
				GameManager.Instance.currentPage == MainUIManager.Page.ScannedSuccessLevel ||
				LevelEditorManager.Instance != null;
			if(isShareScreen)
			{
				deleteButton.gameObject.SetActive(false);
			}
			else
			{
				deleteButton.gameObject.SetActive(isLevelCreationOrScanModes);
			}

			// Only created levels whose i is 1 can be shared; scan mode shows the share button
			// regardless.
			bool canLevelBeShared = isLevelCreationMode && levelDescription.i == 1;
			if(isShareScreen)
			{
				shareButton.gameObject.SetActive(false);				
			}
			else
			{
				shareButton.gameObject.SetActive(canLevelBeShared || isLevelScanMode);
			}

			// A shareable created level also counts as cleared, so it gets the cleared color
			// without a saved clear.
			bool isLevelCleared = PlayerDataSaveLoad.Instance.IsLevelCleared(levelHashCode) || canLevelBeShared;
			if(isLevelCleared)
			{
				backgroundImage.color = levelClearedColor;
			}
			else
			{
				backgroundImage.color = Color.white;
			}

			// Creation and scan modes unlock every card. The round background is white only for
			// unlocked cards that are not cleared; cleared ones get the darkened locked color.
			bool isLevelUnlocked = isLevelCleared || PlayerDataSaveLoad.Instance.IsLevelUnlocked(levelHashCode) || isLevelCreationOrScanModes;
			GetComponent<Button>().enabled = isLevelUnlocked && !isShareScreen;
			roundBackground.color = (isLevelUnlocked && !isLevelCleared) ? white : roundBackgroundLockedOrClearedColor;
			levelTitleText.color = isLevelUnlocked ? levelUnlockedColor : levelLockedColor;
			// Multiplying by 1.5 scales all four channels, alpha included, so the author text is
			// brighter than the title.
			levelAuthorText.color = isLevelUnlocked ? 1.5f * levelUnlockedColor : levelLockedColor;
			waterBackground.color = isLevelUnlocked ? levelUnlockedWaterColor : levelLockedColor;

			// PlayMe only marks a playable, uncleared level outside creation and scan modes.
			playPlayMeAnimation = isLevelUnlocked && !isLevelCleared && !isLevelCreationOrScanModes;
			if(animator != null && animator.gameObject.activeSelf && animator.enabled)
			{
				animator.Play(playPlayMeAnimation ? "PlayMe" : "Default");
			}

			CreateLevelDescription();
		}
	}

	public void LoadLevel()
	{
		if(levelDescription != null)
		{
			GameManager.Instance.LoadLevel(levelHashCode);
		}
	}

	/// <summary>
	/// Creates the level preview using loaded level description.
	/// </summary>
	public void CreateLevelDescription()
	{
		// Must run first, because the steps below multiply existing scales; without the reset each
		// preview would shrink the previous one further. This method also dereferences
		// levelDescription, so it needs a non-null one.
		InitializeLevelPreviewImages();

		// The inclusive span of b on x and z, times 1.2. For example Mx 4 and mx 0 give 6 units,
		// which fits the grid of 7 and keeps scale 1; Mx 9 and mx 0 give 12, so the scale becomes
		// 7 / 12, about 0.58, from the larger axis.
		float levelLengthInUnits = 1.2f * (levelDescription.b.Mx - levelDescription.b.mx + 1f);
		float levelWidthInUnits = 1.2f * (levelDescription.b.Mz - levelDescription.b.mz + 1f);

        // Resize the UI level representation if needed to fit it into UI boundaries
        scaleCorrection = 1f;
		if(levelLengthInUnits > defaultGridSize || levelWidthInUnits > defaultGridSize)
		{
			scaleCorrection = defaultGridSize / Mathf.Max(levelWidthInUnits, levelLengthInUnits);
		}

		// The center of b's box is subtracted from every position, so the level sits in the middle
		// of the card.
		levelCenter.x = (levelDescription.b.Mx + levelDescription.b.mx) / 2f;
		levelCenter.z = (levelDescription.b.Mz + levelDescription.b.mz) / 2f;

		// s and l are divided by 100; a zero result counts as no lily and leaves that image
		// hidden.
		Vector3 littleLilyPosition = LevelSerializer.ConvertIntVector3ToVector3(levelDescription.s) / 100f;
		if(littleLilyPosition != Vector3.zero)
		{
			waterLilyLittleImage.enabled = true;
			waterLilyLittleImage.rectTransform.localPosition = GetRelativePositionInUIcoordinates(littleLilyPosition);
			waterLilyLittleImage.rectTransform.localScale *= scaleCorrection;
		}

		Vector3 largeLilyPosition = LevelSerializer.ConvertIntVector3ToVector3(levelDescription.l) / 100f;
		if(largeLilyPosition != Vector3.zero)
		{
			waterLilyLargeImage.enabled = true;
			waterLilyLargeImage.rectTransform.localPosition = GetRelativePositionInUIcoordinates(largeLilyPosition);
			waterLilyLargeImage.rectTransform.localScale *= scaleCorrection;
		}

		cubeStartImage.rectTransform.localScale *= scaleCorrection;
		// The start cube always sits at world origin and is offset only by the center.
		cubeStartImage.rectTransform.localPosition = GetRelativePositionInUIcoordinates(Vector3.zero);

		List<LevelSerializer.SimpleCubeDescriptor> cubes = levelDescription.cu;
		int cubesCount = cubes.Count;

		for(int i = 0; i < cubesCount; ++i)
		{
			LevelSerializer.SimpleCubeDescriptor cubeDescriptor = cubes[i];

			Image cubeImage;
			// e takes precedence over f. Every cube with e set moves the single end image, so with
			// several of them the last one wins.
			if(cubeDescriptor.e == 1)
			{
				cubeEndImage.enabled = true;
				cubeImage = cubeEndImage;
			}
			else if(cubeDescriptor.f == 1)
			{
				cubeImage = GetNewFallingCubeImage();
			}
			else
			{
				cubeImage = GetNewCubeImage();
			}

			cubeImage.rectTransform.localScale *= scaleCorrection;
			cubeImage.rectTransform.localPosition = GetRelativePositionInUIcoordinates(LevelSerializer.ConvertIntVector3ToVector3(cubeDescriptor.p));

			// A nonzero d on x or z adds a teleporter image over the cube at the same spot, tinted
			// by c / 100; for example c (100, 50, 0) gives color (1, 0.5, 0).
			if (cubeDescriptor.d.x != 0 || cubeDescriptor.d.z != 0)
			{
				cubeImage = GetNewTeleportImage();
				Vector3 col = LevelSerializer.ConvertIntVector3ToVector3(cubeDescriptor.c) / 100f;
				cubeImage.color = new Color(col.x, col.y, col.z);

				cubeImage.rectTransform.localScale *= scaleCorrection;
				cubeImage.rectTransform.localPosition = GetRelativePositionInUIcoordinates(LevelSerializer.ConvertIntVector3ToVector3(cubeDescriptor.p));
			}
		}
	}

	public void DeleteButtonClicked()
	{
		MainUIManager.Instance.ShowDeletePrompt(levelHashCode);
	}

	public void ShareButtonClicked()
	{
		MainUIManager.Instance.ShowShareLevel(levelHashCode);
	}

	private Vector3 GetRelativePositionInUIcoordinates(Vector3 position)
	{
		// World x maps to UI x and world z to UI y; y is dropped. With center (2, 0, 3), position
		// (4, 0, 3) and scale 1 the result is (80, 0, 0); at scale 0.5 it is (40, 0, 0).
		relativePosition = (position - levelCenter) * oneUnitInPixels * scaleCorrection;
		return new Vector3(relativePosition.x, relativePosition.z, 0);
	}

	private Image GetNewCubeImage()
	{
		Image image;
		// Hands out pooled images in order. Once the snapshot count runs out, it clones the first
		// image under the same parent and appends it to the list for reuse by later previews. The
		// clone branch needs at least one image in the list.
		if(cubeImageAvailableIndex < cubeImagesNumber)
		{
			image = cubeImages[cubeImageAvailableIndex];
			image.enabled = true;
			++cubeImageAvailableIndex;
		}
		else
		{
			Image newImage = Object.Instantiate(cubeImages[0]);
			newImage.rectTransform.SetParent(cubeImages[0].rectTransform.parent, false);
			cubeImages.Add(newImage);
			image = newImage;
		}

		// The scale resets to 1 so that the caller's scaleCorrection multiply starts from a known
		// value.
		image.rectTransform.localScale = vector3One;

		return image;
	}

	private Image GetNewFallingCubeImage()
	{
		Image image;
		if(fallingCubeImageAvailableIndex < fallingCubeImagesNumber)
		{
			image = fallingCubeImages[fallingCubeImageAvailableIndex];
			image.enabled = true;
			++fallingCubeImageAvailableIndex;
		}
		else
		{
			Image newImage = Object.Instantiate(fallingCubeImages[0]);
			newImage.rectTransform.SetParent(fallingCubeImages[0].rectTransform.parent, false);
			fallingCubeImages.Add(newImage);
			image = newImage;
		}

		image.rectTransform.localScale = vector3One;

		return image;
	}

	private Image GetNewTeleportImage()
	{
		Image image;
		if(teleportersImageAvailableIndex < teleportersImagesNumber)
		{
			image = teleportersImages[teleportersImageAvailableIndex];
			image.enabled = true;
			++teleportersImageAvailableIndex;
		}
		else
		{
			Image newImage = Object.Instantiate(teleportersImages[0]);
			newImage.rectTransform.SetParent(teleportersImages[0].rectTransform.parent, false);
			teleportersImages.Add(newImage);
			image = newImage;
		}

		// Teleporters start at 0.7 scale before the caller multiplies by scaleCorrection.
		image.rectTransform.localScale = teleportImageDefaultScale;

		return image;
	}

	/// <summary>
	/// Initializes the level preview images before creating new preview.
	/// </summary>
	private void InitializeLevelPreviewImages()
	{
		cubeStartImage.rectTransform.localScale = vector3One;

		cubeEndImage.enabled = false;
		cubeEndImage.rectTransform.localScale = vector3One;

		cubeImagesNumber = cubeImages.Count;

		for(int i = 0; i < cubeImagesNumber; ++i)
		{
			cubeImages[i].enabled = false;
		}
		cubeImageAvailableIndex = 0;

		fallingCubeImagesNumber = fallingCubeImages.Count;

		for(int i = 0; i < fallingCubeImagesNumber; ++i)
		{
			fallingCubeImages[i].enabled = false;
		}
		fallingCubeImageAvailableIndex = 0;

		teleportersImagesNumber = teleportersImages.Count;

		for(int i = 0; i < teleportersImagesNumber; ++i)
		{
			teleportersImages[i].enabled = false;
		}
		teleportersImageAvailableIndex = 0;

		waterLilyLittleImage.enabled = false;
		waterLilyLittleImage.rectTransform.localScale = vector3One;
		waterLilyLargeImage.enabled = false;
		// The large lily's base scale is 2 rather than 1.
		waterLilyLargeImage.rectTransform.localScale = 2f * vector3One;
	}
}
