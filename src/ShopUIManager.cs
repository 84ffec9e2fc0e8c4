/*
 * Drives the color shop screen. Opening it shows the preview frog, stores the player color so
 * callers can later tell whether it changed, and refreshes the unlock-all label and every color
 * pack. The unlock-all label is hidden once all packs are unlocked. Otherwise it shows the store's
 * text for the product when IAPManager is initialized, or a plain label in the non-initialized
 * color.
 */
using UnityEngine;
using Fabric.Answers;
using UnityEngine.UI;

public class ShopUIManager : MonoBehaviour {
	public static ShopUIManager Instance;

	public Color shopColorsLockedColor;
	public Color shopColorsUnlockedColor;
	public Color shopNonInitializedColor;

	[SerializeField]
	private GameObject filmingFrogForShop;
	[SerializeField]
	private Text shopUnlockAllText;
	[SerializeField]
	private Image defaultColorImage;
	[SerializeField]
	private ColorPack[] colorPacks;

	private Color colorInPlayerDataWhenEnteringShop;

	void Awake () {
		Instance = this;

		// The preview frog stays hidden until ShopOpen turns it on.
		DeactivateFilmingForForShop();

		defaultColorImage.color = GameManager.PlayerDefaultColor;
	}
	
	public void ShopOpen() {
		filmingFrogForShop.SetActive(true);

		// HasPlayerColorChangedSinceShopOpen compares against this stored color; before the first
		// ShopOpen the field holds default(Color).
		colorInPlayerDataWhenEnteringShop = PlayerDataSaveLoad.Instance.GetPlayerColor();

		RefreshAll();

		Answers.LogCustom ("Open Shop");
	}

	public bool HasPlayerColorChangedSinceShopOpen() {
		return colorInPlayerDataWhenEnteringShop != PlayerDataSaveLoad.Instance.GetPlayerColor();
	}

	public void DeactivateFilmingForForShop() {
		filmingFrogForShop.SetActive(false);
	}

	public void ResetPlayerColor() {
		GameManager.Instance.ResetPlayerColor();

		SoundManager.Instance.PlayButtonSound();
	}

	public void UnlockAllColors() {
		// This product id is also used to look up the label text in Refresh, so both strings must
		// match.
		IAPManager.Instance.BuyProduct ("unlock_all_colors");
	}

	public void RefreshAll() {
		Refresh ();

		int length = colorPacks.Length;
		for (int i = 0; i < length; ++i) {
			ColorPack colorPack = colorPacks [i];

			colorPack.Refresh ();
		}
	}

	void Refresh () {
		bool allColorsPacksUnlocked = PlayerDataSaveLoad.Instance.IsAllColorsPacksUnlocked ();
		if (allColorsPacksUnlocked) {
			shopUnlockAllText.gameObject.SetActive (false);
		} else {
			shopUnlockAllText.gameObject.SetActive (true);

			// Store text can only be read after initialization, so until then the label shows no
			// price part.
			if (IAPManager.Instance.IsInitialized ()) {
				shopUnlockAllText.text = "UNLOCK ALL" + "\n" + "FOR " + IAPManager.Instance.GetLocalizedDescription ("unlock_all_colors");
				shopUnlockAllText.color = shopColorsLockedColor;
			} else {
				shopUnlockAllText.text = "UNLOCK ALL";
				shopUnlockAllText.color = shopNonInitializedColor;
			}
		}
	}
}
