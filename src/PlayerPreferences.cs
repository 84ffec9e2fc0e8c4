/*
 * Wraps Unity PlayerPrefs with one key per setting and flushes to disk with PlayerPrefs.Save after
 * each write. The getters rely on PlayerPrefs returning 0 for a missing int, so until set, sound
 * counts as enabled, the tutorial as not done and battery saving as off.
 */
using UnityEngine;

public static class PlayerPreferences
{
    /// <summary>
    /// Stored inverted so a missing key, read as 0, means sound is on.
    /// </summary>
    private const string SOUND_DISABLED = "SOUND_DISABLED";
    private const string LEVEL_LOAD_COUNT = "LEVEL_LOAD_COUNT";
    private const string SELECTED_LEVELS_GROUP = "SELECTED_LEVELS_GROUP";
    /// <summary>
    /// Holds the folder where PlayerDataSaveLoad keeps its encrypted save.
    /// </summary>
    private const string INTERNAL_DATAPATH = "INTERNAL_DATAPATH";
    private const string TUTORIAL_DONE = "TUTORIAL_DONE";
    private const string AUTHOR_NAME = "AUTHOR_NAME";
    private const string BATTERY_SAVING_MODE_ON = "BATTERY_SAVING_MODE_ON";

    public static void SetSoundEnabled(bool enabled)
    {
        PlayerPrefs.SetInt(SOUND_DISABLED, enabled ? 0 : 1);
        PlayerPrefs.Save();
    }

    public static bool IsSoundEnabled()
    {
        return PlayerPrefs.GetInt( SOUND_DISABLED ) == 0;
    }

    public static void SetSelectedLevelGroup(int groupNumber)
    {
        PlayerPrefs.SetInt(SELECTED_LEVELS_GROUP, groupNumber);
        PlayerPrefs.Save();
    }

    public static int GetSelectedLevelGroup()
    {
        // Returns group 0 until a group has been selected.
        return PlayerPrefs.GetInt(SELECTED_LEVELS_GROUP);
    }

    public static string GetInternalDataPath()
    {
        return PlayerPrefs.GetString(INTERNAL_DATAPATH);
    }

    public static void SetInternalDataPath(string path)
    {
        PlayerPrefs.SetString(INTERNAL_DATAPATH, path);
        PlayerPrefs.Save();
    }

    public static void SetTutorialDone()
    {
        PlayerPrefs.SetInt(TUTORIAL_DONE, 1);
        PlayerPrefs.Save();
    }

    public static bool IsTutorialDone()
    {
        // Only the value 1 counts as done.
        return PlayerPrefs.GetInt(TUTORIAL_DONE) == 1;
    }

    public static string GetAuthorName()
    {
        return PlayerPrefs.GetString(AUTHOR_NAME);
    }

    public static void SetAuthorName(string name)
    {
        PlayerPrefs.SetString(AUTHOR_NAME, name);
        PlayerPrefs.Save();
    }

    public static void SetBatterySavingMode(bool on)
    {
        PlayerPrefs.SetInt(BATTERY_SAVING_MODE_ON, on ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static bool IsBatterySavingModeOn()
    {
        return PlayerPrefs.GetInt(BATTERY_SAVING_MODE_ON) == 1;
    }
}
