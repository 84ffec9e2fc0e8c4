using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// In-app purchases of the colour packs through the store. What the store no longer owns is
/// locked again at start-up.
/// </summary>
public class IAPManager : MonoBehaviour
{
	public static IAPManager Instance;

	public const string UnlockAllColorsID = "unlock_all_colors";

	[SerializeField]
	private string[] colorPacksIDs;

	private bool initialized;

	void Awake()
	{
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

	public void InitializePurchasing()
	{
		initialized = true;

		foreach(string id in colorPacksIDs)
		{
			if(!Store.Owns(id))
			{
				PlayerDataSaveLoad.Instance.LockColorPack(id);
			}
		}
		if(!Store.Owns(UnlockAllColorsID))
		{
			PlayerDataSaveLoad.Instance.SetAllColorsPacksUnlocked(false);
		}
	}

	public bool IsInitialized()
	{
		return initialized;
	}

	public string GetLocalizedDescription(string productID)
	{
		return Store.LocalizedPrice(productID);
	}

	public void BuyProduct(string productID)
	{
		Store.Purchase(productID, paid =>
		{
			if(!paid) return;

			if(productID == UnlockAllColorsID)
			{
				PlayerDataSaveLoad.Instance.SetAllColorsPacksUnlocked(true);
			}
			else
			{
				PlayerDataSaveLoad.Instance.UnlockColorPack(productID);
			}
			ShopUIManager.Instance.RefreshAll();
		});
	}
}
