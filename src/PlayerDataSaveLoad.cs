/*
 * Keeps the player's progress, created and scanned levels, per-level solutions, color and
 * color-pack unlocks in one in-memory object. It persists that object as JSON that is zipped and
 * then AES-encrypted into a single file. A lazily built singleton loads that file on first access,
 * or creates fresh data and picks a writable folder for it. Mutators edit the object and, unless
 * told not to, call SavePlayerData, which snapshots it on the calling thread and hands it to a
 * single background writer that keeps only the newest unwritten snapshot. Levels are identified by
 * the GetHashCode of their serialization string, kept in step with GameManager's
 * currentLevelHashCode and levelsLoaded cache.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Threading;
using System.Security.Cryptography;
using System.IO;

public class PlayerDataSaveLoad
{
	/// <summary>
	/// The public fields form the saved JSON, and their initializers give the defaults of a
	/// brand-new save.
	/// </summary>
	private class PlayerData
	{
		/// <summary>
		/// Hash codes of cleared levels; SetLevelCleared removes a level from levelsUnlocked when
		/// it lands here.
		/// </summary>
		public System.Collections.Generic.List<int> levelsCleared = new List<int>();
		public List<int> clearedGroups = new List<int>();
		public System.Collections.Generic.List<int> levelsUnlocked = new List<int>();
		/// <summary>
		/// Full serialization strings of player-made levels; their hashes are computed on demand by
		/// GetLevelIndexInList rather than stored.
		/// </summary>
		public System.Collections.Generic.List<string> levelsCreated = new List<string>();
		/// <summary>
		/// Compressed descriptions of scanned levels, matched by hash the same way as created
		/// levels.
		/// </summary>
		public List<string> levelsScanned = new List<string>();
        /// <summary>
        /// Keyed by level hash; entries are moved or dropped when a created or scanned level
        /// changes or is deleted.
        /// </summary>
        public PlayerSolutionsDictionary playerSolutions = new PlayerSolutionsDictionary();
		public Color playerColor = GameManager.PlayerDefaultColor;
		public bool allColorsPacksUnlocked; // when true all colors are unlocked
		public List<string> unlockedColorsPacks = new List<string>();
    }

    private static PlayerDataSaveLoad m_instance;

    private const string PlayerDataFileName = "PlayerData";

    /// <summary>
    /// Folder the encrypted file is written to, chosen in the constructor when no save exists yet.
    /// </summary>
    private string saveDataPath;
    /// <summary>
    /// Scratch field shared by AddNewCreatedLevel and ReplaceCurrentCreatedLevel; each overwrites
    /// it before use.
    /// </summary>
    private string levelSerialization;
    /// <summary>
    /// True while a writer thread is running; read and written only under saveLock.
    /// </summary>
    private bool saveInProgress;
    /// <summary>
    /// Newest zipped JSON snapshot not yet written, or null; a newer save replaces an unwritten
    /// older one.
    /// </summary>
    private string pendingSave;
    /// <summary>
    /// Guards saveInProgress and pendingSave together, so the hand-off between SavePlayerData and
    /// the writer thread cannot lose a snapshot.
    /// </summary>
    private readonly object saveLock = new object();
    private PlayerData playerData;

	private static readonly byte[] SALT = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
	private static readonly string password = "PLACEHOLDER_PASSWORD";

	private PlayerDataSaveLoad()
    {
        // The folder recorded by an earlier run decides where an existing save is looked for.
        saveDataPath = PlayerPreferences.GetInternalDataPath();
        if (new System.IO.FileInfo(saveDataPath + Path.DirectorySeparatorChar + PlayerDataFileName).Exists) // a save file already exists at that location
        {
            LoadPlayerData();
        }
        else
        {
            playerData = new PlayerData();

            // the save data path may change between different itterations of the app, therefore we have to always try to save it in the "persistentDataPath", if the app crashes, we will then try to save it on the internal save data path
            saveDataPath = Application.persistentDataPath;
            try
            {
                // Saved synchronously so a failure throws here and switches to the Android files
                // folder; a second failure propagates out of the constructor.
                SavePlayerDataActual();
            }
            catch (Exception)
            {
                saveDataPath = GetWritableInternalPath();
                SavePlayerDataActual();
            }

            // Recording the folder that worked lets the next launch take the existing-file branch.
            PlayerPreferences.SetInternalDataPath(saveDataPath);
        }
    }

    public static PlayerDataSaveLoad Instance
    {
        get
        {
            // Built on first access; the constructor performs file reads or writes on the calling
            // thread.
            return m_instance ?? (m_instance = new PlayerDataSaveLoad());
        }
    }

    public bool IsLevelCleared(int levelHashCode)
    {
        return playerData.levelsCleared.Contains(levelHashCode);
    }

    public void SetLevelCleared()
    {
        // The level being cleared is always GameManager's current level, not a parameter.
        int levelHashCode = GameManager.Instance.currentLevelHashCode;
        if (!IsLevelCleared(levelHashCode))
        {
            playerData.levelsCleared.Add(levelHashCode);
            // remove the level from the unlocked levels, or it might reopen the door if you replay the level later
            if (playerData.levelsUnlocked.Contains(levelHashCode))
            {
                playerData.levelsUnlocked.Remove(levelHashCode);
            }

            SavePlayerData();

            // Once the total reaches minLevelForPrompt, every newly cleared level calls OpenPanel;
            // replaying an already cleared level never reaches this.
            if (GetLevelsClearedNumber() >= RateManager.Instance.minLevelForPrompt)
            {
                RateManager.Instance.OpenPanel(1f);
            }
        }
    }

    public int GetLevelsClearedNumber()
    {
        return playerData.levelsCleared.Count;
    }

    public bool IsGroupCleared(int groupNumber)
    {
        return playerData.clearedGroups.Contains(groupNumber);
    }

    public void SetGroupCleared(int groupNumber)
    {
        if (!IsGroupCleared(groupNumber))
        {
            playerData.clearedGroups.Add(groupNumber);
            SavePlayerData();
        }
    }

    public bool IsLevelUnlocked(int levelHashCode)
    {
        return playerData.levelsUnlocked.Contains(levelHashCode);
    }
    
    public void SetLevelUnlocked(int levelHashCode, bool saveFile)
    {
        // Cleared levels are never marked unlocked again, so these methods keep the two lists
        // disjoint.
        if (!IsLevelUnlocked(levelHashCode) && !IsLevelCleared(levelHashCode))
        {
            playerData.levelsUnlocked.Add(levelHashCode);
            // Passing false lets a caller unlock many levels and save once afterwards.
            if (saveFile)
            {
                SavePlayerData();
            }
        }
    }

    public void ReplaceCurrentCreatedLevel(LevelSerializer.LevelDescription newLevelDescription, bool keepPlayerSolution)
    {
        int currentLevelHashCode = GameManager.Instance.currentLevelHashCode;
        // -1 means the current level is not one of the player's created levels, and nothing
        // changes.
        int currentLevelIndexInList = GetLevelIndexInList(currentLevelHashCode, playerData.levelsCreated);
        if (currentLevelIndexInList != -1) // the level currently being modified is a level created by the player
        {
            levelSerialization = LevelSerializer.GetLevelSerialization(newLevelDescription);
            // The new hash becomes the level's identity; the solution, the levelsLoaded cache and
            // GameManager's current hash are all rekeyed to it below.
            int newLevelHashCode = levelSerialization.GetHashCode();
            playerData.levelsCreated[currentLevelIndexInList] = levelSerialization;
            GameManager.Instance.levelsLoaded.Remove(currentLevelHashCode);

            // Example: keepPlayerSolution true, old hash 17, new hash 42 copies the solution to 42
            // and the next check removes 17; with an unchanged hash 17 the copy is onto itself and
            // the removal is skipped.
            if (keepPlayerSolution && playerData.playerSolutions.dictionary.ContainsKey(currentLevelHashCode)) // set the player solution to the amended level
            {
                playerData.playerSolutions.dictionary[newLevelHashCode] = playerData.playerSolutions.dictionary[currentLevelHashCode];
            }
            // With keepPlayerSolution false the old entry is always removed, so the edited level
            // starts without a solution.
            if (!keepPlayerSolution || newLevelHashCode != currentLevelHashCode) // an unchanged level keeps its solution under the same hash
            {
                playerData.playerSolutions.dictionary.Remove(currentLevelHashCode);
            }

            // Saved before GameManager is updated, since the snapshot only covers playerData.
            SavePlayerData();

            GameManager.Instance.currentLevelHashCode = newLevelHashCode;
            GameManager.Instance.currentLevelDescription = newLevelDescription;
            GameManager.Instance.levelsLoaded[newLevelHashCode] = newLevelDescription;
        }
    }

    public void AddNewCreatedLevel(LevelSerializer.LevelDescription newLevelDescription)
    {
        levelSerialization = LevelSerializer.GetLevelSerialization(newLevelDescription);
        // only add the level if the same serialization is not already stored
        if (!playerData.levelsCreated.Contains(levelSerialization)) 
        {
            playerData.levelsCreated.Add(levelSerialization);
            SavePlayerData();
        }

        // The current level switches to this serialization even when an identical one was already
        // stored, because both share the same hash.
        GameManager.Instance.currentLevelHashCode = levelSerialization.GetHashCode();
        GameManager.Instance.currentLevelDescription = newLevelDescription;
    }

    public void DeleteCreatedLevel(int levelHashCode)
    {
        // Removes the created entry, its cached description and its solution; its entry in
        // levelsCleared is not touched.
        int indexInList = GetLevelIndexInList(levelHashCode, playerData.levelsCreated);
        if (indexInList != -1)
        {
            playerData.levelsCreated.RemoveAt(indexInList);
            GameManager.Instance.levelsLoaded.Remove(levelHashCode);
            playerData.playerSolutions.dictionary.Remove(levelHashCode);
            SavePlayerData();
        }
    }

    public string GetCreatedLevelSerialization(int levelHashCode)
    {
        int indexInList = GetLevelIndexInList(levelHashCode, playerData.levelsCreated);
        if (indexInList != -1)
        {
            return playerData.levelsCreated[indexInList];
        }
        else
        {
            // Callers get an empty string when no created level has that hash.
            return string.Empty;
        }
    }

    public List<string> GetLevelsCreated()
    {
        // Returns the live list, so changes made by a caller alter playerData without triggering a
        // save.
        return playerData.levelsCreated;
    }

    public void AddNewScannedLevel(string levelDescriptionCompressed)
    {
        if (!playerData.levelsScanned.Contains(levelDescriptionCompressed))
        {
            playerData.levelsScanned.Add(levelDescriptionCompressed);
        }
        // Saves even when the description was already present.
        SavePlayerData();
    }

    public void DeleteScannedLevel(int levelHashCode)
    {
        int indexInList = GetLevelIndexInList(levelHashCode, playerData.levelsScanned);
        if (indexInList != -1)
        {
            playerData.levelsScanned.RemoveAt(indexInList);
            // Unlike a created level, a deleted scanned level also loses its cleared state.
            playerData.levelsCleared.Remove(levelHashCode);
            GameManager.Instance.levelsLoaded.Remove(levelHashCode);
            playerData.playerSolutions.dictionary.Remove(levelHashCode);
            SavePlayerData();
        }
    }

    public List<string> GetLevelsScanned()
    {
        return playerData.levelsScanned;
    }

	public void SetPlayerColor(Color color, bool saveFile)
	{
		playerData.playerColor = color;
		if (saveFile)
		{
			SavePlayerData();
		}
	}

	public Color GetPlayerColor()
	{
		return playerData.playerColor;
	}

    public bool IsAllColorsPacksUnlocked()
    {
        return playerData.allColorsPacksUnlocked;
    }

	public void SetAllColorsPacksUnlocked(bool unlocked)
	{
		// Only a real change runs the color check and writes the file.
		if (playerData.allColorsPacksUnlocked != unlocked)
		{
			playerData.allColorsPacksUnlocked = unlocked;
			if (!unlocked) // player may no longer have any color unlocked, so its color may need a reset
			{
				CheckIfNeedToResetPlayerColor();
			}
			SavePlayerData();
		}
	}

    public bool IsColorPackUnlocked(string colorPackGoogleStoreID)
    {
        return playerData.unlockedColorsPacks.Contains(colorPackGoogleStoreID);
    }

	public void UnlockColorPack(string colorPackGoogleStoreID)
	{
		if (!IsColorPackUnlocked(colorPackGoogleStoreID))
		{
			playerData.unlockedColorsPacks.Add(colorPackGoogleStoreID);
			SavePlayerData();
		}
	}

	public void LockColorPack(string colorPackGoogleStoreID)
	{
		if (IsColorPackUnlocked(colorPackGoogleStoreID))
		{
			playerData.unlockedColorsPacks.Remove(colorPackGoogleStoreID);
			// player may no longer have any color unlocked, so its color may need a reset
			CheckIfNeedToResetPlayerColor();

			SavePlayerData();
		}
	}

	public PlayerSolutionSaver.PlayerSolution GetCurrentLevelPlayerSolution()
	{
        // Returns null when the current level has no stored solution.
        int currentLevelhashCode = GameManager.Instance.currentLevelHashCode;
        if (playerData.playerSolutions.dictionary.ContainsKey(currentLevelhashCode))
        {
            return playerData.playerSolutions.dictionary[currentLevelhashCode];
        }
		return null;
	}

    public void SaveCurrentLevelPlayerSolution(PlayerSolutionSaver.PlayerSolution playerSolution)
    {
        // Adds or overwrites the entry for the current level hash.
        playerData.playerSolutions.dictionary[GameManager.Instance.currentLevelHashCode] = playerSolution;
        SavePlayerData();
    }

    public bool CanSeeSolutionWithoutAd()
    {
        // Owning any single color pack, or all of them, grants this.
        return playerData.allColorsPacksUnlocked || playerData.unlockedColorsPacks.Count != 0;
    }

	private void CheckIfNeedToResetPlayerColor()
	{
		// The color is reset only when neither the all-packs flag nor any single pack remains.
		if (!playerData.allColorsPacksUnlocked && playerData.unlockedColorsPacks.Count == 0)
		{
			GameManager.Instance.ResetPlayerColor();
		}
	}

    private void SavePlayerData()
	{
		lock (saveLock)
		{
			// the latest data is written once the save in progress is done
			pendingSave = StringZipper.ZipString(JsonUtility.ToJson(playerData));
			// A running writer takes this snapshot on its next loop, so no second thread is
			// started.
			if (saveInProgress)
			{
				return;
			}
			saveInProgress = true;
		}
		// Started outside the lock; saveInProgress already stops any other caller from starting a
		// second writer.
		Thread saveThread = new Thread(WritePendingSaves);
		saveThread.Start();
    }

	private void WritePendingSaves()
	{
		// Example: three quick saves start one thread that takes snapshot 1; snapshot 2 is
		// replaced by 3 before being taken, so the loop writes 3, then finds null and exits.
		while (true)
		{
			string data;
			lock (saveLock)
			{
				data = pendingSave;
				pendingSave = null;
				// Clearing the flag under the same lock that sees no pending data means a save
				// arriving just after finds the flag false and starts a new thread.
				saveInProgress = data != null;
			}
			if (data == null)
			{
				return;
			}
			try
			{
				EncryptStringToFile(data);
			}
			catch (Exception ex)
			{
				// the flag is released, so the next save writes the file again
				Debug.Log("Error when saving the file\n" + ex.Message);
			}
		}
	}

	private void SavePlayerDataActual()
	{
		// Synchronous and uncaught, so the constructor's catch can react to a write failure.
		EncryptStringToFile(StringZipper.ZipString(JsonUtility.ToJson(playerData)));
	}

	private void LoadPlayerData()
	{
		string decryptedLevelDescription;
		try
		{
			// Only CryptographicException is handled here; file, unzip and JSON errors propagate
			// to the constructor.
			decryptedLevelDescription = DecryptStringFromFile();
		}
		catch (CryptographicException)
		{
			// closing the stream of a corrupt file throws again
			decryptedLevelDescription = string.Empty;
		}
		// An empty result from either catch yields fresh default data instead of a parse.
		if (decryptedLevelDescription != string.Empty)
		{
			playerData = JsonUtility.FromJson<PlayerData>(StringZipper.UnzipString(decryptedLevelDescription));
		}
		else
		{
			playerData = new PlayerData();
		}
	}

    /// <summary>
    /// Linear scan that hashes each stored string and returns the first index whose hash equals
    /// levelHashCode, or -1; cost grows with list length and string size.
    /// </summary>
    private int GetLevelIndexInList(int levelHashCode, List<string> levelsList)
    {
        int nbLevelsInList = levelsList.Count;
        for (int i=0; i< nbLevelsInList; i++)
        {
            if (levelHashCode == levelsList[i].GetHashCode())
            {
                return i;
            }
        }
        return -1;
    }

	private void EncryptStringToFile(string plainText)
	{
		// Null or empty input throws; the writer thread's catch logs it, while
		// SavePlayerDataActual lets it propagate.
		if (plainText == null || plainText.Length <= 0)
		{
			throw new ArgumentNullException("plainText");
		}

		// Create an Rijndael object with the derived key and IV.
		using (Rijndael rijAlg = Rijndael.Create())
		{
			// The same password and salt feed the derivation in both directions, so encryption and
			// decryption get an identical 32-byte key and 16-byte IV.
			Rfc2898DeriveBytes r = new Rfc2898DeriveBytes(password, SALT);
			rijAlg.Key = r.GetBytes(32);
			// The IV is the next 16 bytes of the same derived stream, right after the key.
			rijAlg.IV = r.GetBytes(16);

			// Create an encryptor to perform the stream transform.
			ICryptoTransform encryptor = rijAlg.CreateEncryptor(rijAlg.Key, rijAlg.IV);

			// Create the streams used for encryption.
			using (FileStream fsEncrypt = new FileStream(saveDataPath + Path.DirectorySeparatorChar + PlayerDataFileName, FileMode.Create, FileAccess.Write))
			{
				using (CryptoStream csEncrypt = new CryptoStream(fsEncrypt, encryptor, CryptoStreamMode.Write))
				{
					// The nested using blocks dispose the writer, then the CryptoStream, then the
					// file, which flushes the text, writes the final padded block and closes the
					// file in that order.
					using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
					{
						//Write all data to the stream.
						swEncrypt.Write(plainText);
					}
				}
			}
		}
	}
	
	private string DecryptStringFromFile()
    {
		// Create an Rijndael object with the derived key and IV.
		using (Rijndael rijAlg = Rijndael.Create())
		{
			Rfc2898DeriveBytes r = new Rfc2898DeriveBytes(password, SALT);
			rijAlg.Key = r.GetBytes(32);
			rijAlg.IV = r.GetBytes(16);

			// Create a decrytor to perform the stream transform.
			ICryptoTransform decryptor = rijAlg.CreateDecryptor(rijAlg.Key, rijAlg.IV);

			// Create the streams used for decryption.
			using (FileStream fsDecrypt = new FileStream(PlayerPreferences.GetInternalDataPath() + Path.DirectorySeparatorChar + PlayerDataFileName, FileMode.Open, FileAccess.Read))
			{
				using (CryptoStream csDecrypt = new CryptoStream(fsDecrypt, decryptor, CryptoStreamMode.Read))
				{
					using (StreamReader srDecrypt = new StreamReader(csDecrypt))
					{
						// Read the decrypted bytes from the decrypting stream and place them in a string.
						try
						{
							// A damaged file or mismatched key surfaces here as a padding error
							// and becomes an empty result; disposing the stream can throw again,
							// which LoadPlayerData catches.
							return srDecrypt.ReadToEnd();
						}
						catch (CryptographicException ex)
						{
							Debug.Log("Error when decrypting the file + \n" + ex.Message);
							return string.Empty;
						}
					}
				}
			}
		}
    }

	private string GetWritableInternalPath()
    {
        string internalPath = string.Empty;

        // Uses JNI to call getFilesDir on the current Android activity, then File.getAbsolutePath,
        // and returns that folder as a string.
        try
        {
            IntPtr fileObj = AndroidJNI.FindClass("android/content/ContextWrapper");
            IntPtr method_getFilesDir = AndroidJNIHelper.GetMethodID(fileObj, "getFilesDir", "()Ljava/io/File;");
            using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    IntPtr filePt = AndroidJNI.CallObjectMethod(obj_Activity.GetRawObject(),
                        method_getFilesDir, new jvalue[0]);
                    IntPtr fileClass = AndroidJNI.FindClass("java/io/File");
                    var method_getPath = AndroidJNIHelper.GetMethodID(fileClass, "getAbsolutePath",
                        "()Ljava/lang/String;");
                    internalPath = AndroidJNI.CallStringMethod(filePt, method_getPath, new jvalue[0]);
                    if (internalPath != null)
                        Debug.Log("Got internal path: " + internalPath);
                    else
                    {
						Debug.Log("Using fallback path");
                        // A fixed app files folder is used when the Java call returns null.
                        internalPath = "/data/data/com.meldarel.frogtactics/files";
                    }
                }
            }
        }
        catch (Exception e)
        {
            // Any JNI failure is only logged, and the method returns the initial empty value.
            Debug.Log(e.ToString());
        }
        return internalPath;
    }
}
