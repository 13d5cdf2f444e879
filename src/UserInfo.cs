/*
 * Bundles a user's options, story progress, stats and achievements, and saves or loads them as one
 * binary file through SaveSystem. Load and Save store the caller's callback on the user, then give
 * SaveSystem the path and a completion handler. That handler invokes the callback once and clears
 * it. After deserializing, achievements are rebuilt from the loaded stats.
 */
using UnityEngine;

using System.IO;
using Rewired;

// Use this interface to receive events when an async load or save operation is finished for a certain user
public delegate void UserIOOperationDelegate(UserInfo user, SaveResult result);

public class UserInfo : ISerializable
{
    public OptionsInfo optionsInfo = new OptionsInfo();
    public StoryModeInfo storyModeInfo = new StoryModeInfo();
    UserStats userStats = new UserStats();
    AchievementsManager achievementsMgr = new AchievementsManager();

    /// <summary>
    /// A single 100 KB buffer, shared by every UserInfo and used for each load.
    /// </summary>
    private const int BufferSize = 100 * 1024;
    private static byte[] ioBuffer = new byte[BufferSize];

    /// <summary>
    /// Only one pending callback of each kind is kept, so a second load or save started before the
    /// first finishes replaces it.
    /// </summary>
    UserIOOperationDelegate loadCallback;
    UserIOOperationDelegate saveCallback;

    Player player;
    public Player RewiredPlayer
    {
        get { return player; }
        set { player = value; }
    }
    
    public UserStats Stats
    {
        get { return userStats; }
    }

    public AchievementsManager AchievementsMgr
    {
        get { return achievementsMgr; }
    }

    public void Reset()
    {
        // Options and story progress go back to defaults; stats and achievements are kept.
        optionsInfo = new OptionsInfo();
        storyModeInfo = new StoryModeInfo();
    }

    public void ResetProgress()
    {
    }

    public void GoBackToInitialScreen()
    {
        // With a game manager present, the request goes to it. Otherwise a menu manager switches
        // to the initial screen only when it is not already there. The flag is cleared in both
        // cases.
        GameManager gameMgr = ObjectTracker.GetObject<GameManager>();
        MenuManager menuMgr = ObjectTracker.GetObject<MenuManager>();
        // Pauses/sets a dialog if needed
        if (gameMgr != null)
        {
            gameMgr.GoBackToInitialScreen();
        }
        else if (menuMgr != null && menuMgr.CurrScreenType != ScreenType.InitialScreen)
        {
            menuMgr.ChangeScreen(ScreenType.InitialScreen);
        }
        
        GameSetupInfo.Instance.wantsToGoBackToInitialScreen = false;
    }

    private static string GetPath(InputType inputType)
    {
        string path = string.Empty;

        // The result is <local application data>/<GameName>/userinfo.bin. A failure to create the
        // folder is only logged, and the path is still returned.
        path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
        path = Path.Combine(path, GameConstants.GameName);
        try
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }
        catch (System.Exception exc)
        {
            Logger.LogWarning(LogChannels.IO, "Error creating directory: " + path + ": " + exc.ToString());
        }
            
        path = Path.Combine(path, "userinfo.bin");

        return path;
    }

    public static void Load(UserInfo user, InputType inputType, UserIOOperationDelegate callback)
    {
        user.loadCallback = callback;

        string path = GetPath(inputType);
        SaveSystem.Instance.LoadFromFile(path, ioBuffer, -1, false, user.OnLoadFinished);
    }

    public static void Save(UserInfo user, InputType inputType, UserIOOperationDelegate callback)
    {
        Save(user, inputType, false, callback);
    }

    public static void Save(UserInfo user, InputType inputType, bool useDialogs, UserIOOperationDelegate callback)
    {
        user.saveCallback = callback;

        byte[] contents;
        BinarySerializer serializer = new BinarySerializer();
        // If serialization fails, the method logs and returns, and the stored callback is not
        // invoked for this attempt.
        bool success = serializer.SaveToMemory(user, out contents);
        if (!success)
        {
            Logger.LogError(LogChannels.IO, "Error serializing user info!");
            return;
        }

        string path = GetPath(inputType);
        SaveSystem saveSys = SaveSystem.Instance;
        // With no SaveSystem instance, nothing is written and the callback is not invoked.
        if (saveSys != null)
        {
            saveSys.SaveToFile(path, contents, true, -1, false, useDialogs, user.OnSaveFinished);
        }
    }

    //--------------------------------------
    // Serializable Interface Methods
    //--------------------------------------

    public virtual void Serialize(IBasicSerializer serializer, string attribName)
    {
        serializer.StartObject(attribName);

        serializer.Serialize("optionsInfo", optionsInfo);
        serializer.Serialize("storyModeInfo", storyModeInfo);
        serializer.Serialize("userStats", userStats);

        serializer.EndObject(attribName);
    }

    public virtual bool Deserialize(IBasicDeserializer deserializer)
    {
        bool success = true;

        success = deserializer.Deserialize("optionsInfo", optionsInfo) && success;
        success = deserializer.Deserialize("storyModeInfo", storyModeInfo) && success;
        success = deserializer.Deserialize("userStats", userStats) && success;

        // Runs even when some keys failed, so achievements reflect whatever stats were read.
        achievementsMgr.InitAchievements(this.userStats);

        return success;
    }

    //----------------------------------------------------

    public void OnLoadFinished(SaveSystem.LoadJob job, SaveResult result)
    {
        bool resultOk = false;
        if (result == SaveResult.Ok)
        {
            // The callback later receives the raw SaveResult, so it sees Ok even when
            // deserializing the contents failed.
            resultOk = BinaryDeserializer.LoadFromMemory(this, job.contents);
            if (!resultOk)
            {
                Logger.LogWarning("Error deserializing user info!");
            }
        }

        // When the read itself fails, nothing is deserialized and the user keeps its current
        // values.
        if (!resultOk)
        {
            Logger.LogWarning(LogChannels.IO, "Error loading user info from file: " + job.filename);
            // For now... we're assuming the save file is non-existant so nothing bad happened
        }

        if (loadCallback != null)
        {
            loadCallback(this, result);
        }

        loadCallback = null;
    }

    public void OnSaveFinished(SaveSystem.SaveJob job, SaveResult result)
    {
        bool resultOk = (result == SaveResult.Ok);
        if (!resultOk)
        {
            Logger.LogWarning(LogChannels.IO, "Error saving user info to file: " + job.filename);
        }

        if (saveCallback != null)
        {
            saveCallback(this, result);
        }

        saveCallback = null;
    }
}
