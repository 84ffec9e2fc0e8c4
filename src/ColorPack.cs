/*
 * Shows one color pack in the shop and passes on its clicks: a chosen swatch's color goes to
 * GameManager with the pack's unlock flag, and the unlock button starts a purchase by
 * googlePlayID. Refresh recomputes that flag from saved data and restyles the label, border and
 * button, so it must run before ColorClicked reads isUnlocked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ColorPack : MonoBehaviour 
{
	[SerializeField]
	private string googlePlayID;
	[SerializeField]
	private Image[] colorsImages;
	[SerializeField]
	private Image border;
	[SerializeField]
	private Text unlockText;

	/// <summary>
	/// Stays false until Refresh runs; it is true when all packs or this googlePlayID are unlocked.
	/// </summary>
	private bool isUnlocked;

	public void ColorClicked(int colorNumber)
	{
		GameManager.Instance.SetPlayerColor(colorsImages[colorNumber].color, isUnlocked, false);

		SoundManager.Instance.PlayButtonSound();
	}

	public void UnlockColors()
	{
		IAPManager.Instance.BuyProduct(googlePlayID);
		
	}

	public void Refresh()
	{
		isUnlocked = PlayerDataSaveLoad.Instance.IsAllColorsPacksUnlocked() || PlayerDataSaveLoad.Instance.IsColorPackUnlocked(googlePlayID);

		if(isUnlocked)
		{
			unlockText.text = "UNLOCKED!";
			unlockText.color = ShopUIManager.Instance.shopColorsUnlockedColor;
			border.color = ShopUIManager.Instance.shopColorsUnlockedColor;
			unlockText.GetComponent<Button>().enabled = false;
		}
		else
		{
			unlockText.GetComponent<Button>().enabled = true;
			// Store text shows only once IAPManager reports it is initialized; otherwise the label
			// is a plain UNLOCK in the non-initialized color.
			if(IAPManager.Instance.IsInitialized())
			{
				unlockText.text = "UNLOCK (" + IAPManager.Instance.GetLocalizedDescription(googlePlayID) + ")";
				unlockText.color = ShopUIManager.Instance.shopColorsLockedColor;
				border.color = ShopUIManager.Instance.shopColorsLockedColor;
			}
			else
			{
				unlockText.text = "UNLOCK";
				unlockText.color = ShopUIManager.Instance.shopNonInitializedColor;
				border.color = ShopUIManager.Instance.shopNonInitializedColor;
			}
		}
	}
}
