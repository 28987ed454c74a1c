using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


using Steamworks;

public class SteamController : MonoBehaviour
{
    private CGameID m_GameID;

    private Callback<UserStatsStored_t> m_UserStatsStored;
    private Callback<UserAchievementStored_t> m_UserAchievementStored;
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
    protected Callback<UserStatsReceived_t> m_UserStatsReceived;

    protected CallResult<RemoteStorageFileWriteAsyncComplete_t> m_UserFileSaved;
    protected CallResult<RemoteStorageFileReadAsyncComplete_t> m_UserFileLoaded;

    private Dictionary<string, string> m_savedFileData;

    private SteamAPICall_t m_FileReadAsyncHandle;
    private string m_FileReadName;

    private enum Achievement : int
    {
        EARN_TOTAL_1000 = 0,

        SELL_TOTAL_1 = 1,
        SELL_TOTAL_15,
        SELL_TOTAL_40,
        SELL_TOTAL_60,
        SELL_TOTAL_95,
        SELL_TOTAL_150,
        SELL_TOTAL_225,
        SELL_TOTAL_300,
        SELL_TOTAL_400,

        SELL_WEAPON_10,
        SELL_ARMOR_10,
        SELL_OTHER_25,
        
        BUY_DECORATION_5,
        BUY_SHELF_5,
        
        UNLOCK_SECOND_SHOP,
        EXPANDER,
        UPGRADE_TABLE,
        FILL_UP_BAG,

        DRAGONSLAYER,

        BADGE_ADVENTURER,
        BADGE_TYCOON,
        BADGE_CELEBRITY,
        BADGE_GLOBETROTTER,
        BADGE_WANDERLUST,
        BADGE_GLITTERATI,
        BADGE_VIRTUOSO,
        BADGE_LEGEND,
        
        BIRD_CLICKER
    };

    private Achievement_t[] m_Achievements = 
    {
        new Achievement_t(Achievement.SELL_TOTAL_1, "I Sold a Thing!", "Sell your first item"),
        new Achievement_t(Achievement.SELL_TOTAL_40, "Competent Shopkeeper", "Sell at least 40 items"),
        new Achievement_t(Achievement.EARN_TOTAL_1000, "The First K", "Earn 1000 Gold"),
        new Achievement_t(Achievement.UPGRADE_TABLE, "Spiffy Fixture", "Upgrade a fixture"),
        new Achievement_t(Achievement.FILL_UP_BAG, "No Space Wasted", "Fill up your entire bag with items"),

        new Achievement_t(Achievement.SELL_TOTAL_15, "Apprentice Shopkeeper", "Sell at least 15 items"),
        new Achievement_t(Achievement.SELL_TOTAL_60, "Efficient Shopkeeper", "Sell at least 60 items"),
        new Achievement_t(Achievement.SELL_TOTAL_95, "Adept Shopkeeper", "Sell at least 95 items"),
        new Achievement_t(Achievement.SELL_TOTAL_150, "Skillful Shopkeeper", "Sell at least 150 items"),
        new Achievement_t(Achievement.SELL_TOTAL_225, "Expert Shopkeeper", "Sell at least 225 items"),
        new Achievement_t(Achievement.SELL_TOTAL_300, "Ace Shopkeeper", "Sell at least 300 items"),
        new Achievement_t(Achievement.SELL_TOTAL_400, "Master Shopkeeper", "Sell at least 400 items"),

        new Achievement_t(Achievement.BUY_DECORATION_5, "Interior Decorator", "Buy at least 5 decorations"),
        new Achievement_t(Achievement.BUY_SHELF_5, "Fixture Veteran", "Buy at least 5 shelves"),

        new Achievement_t(Achievement.SELL_WEAPON_10, "Weapon Shopkeeper", "Sell at least 10 weapon items"),
        new Achievement_t(Achievement.SELL_ARMOR_10, "Armor Shopkeeper", "Sell at least 10 armor items"),
        new Achievement_t(Achievement.SELL_OTHER_25, "Knick-Knack Shopkeeper", "Sell at least 25 items that are neither weapons nor armor"),
        new Achievement_t(Achievement.EXPANDER, "More Space, Please", "Expand your shop"),
        new Achievement_t(Achievement.UNLOCK_SECOND_SHOP, "True Entrepreneur", "Buy a second shop"),
        
        new Achievement_t(Achievement.DRAGONSLAYER, "The Dragonslayer", "You've beaten the Azure Dragon"),

        new Achievement_t(Achievement.BADGE_ADVENTURER, "Adventurer Is You!", "You obtained the Adventurer Badge"),
        new Achievement_t(Achievement.BADGE_TYCOON, "Tycoon Is You!", "You obtained the Tycoon Badge"),
        new Achievement_t(Achievement.BADGE_CELEBRITY, "Celebrity Is You!", "You obtained the Celebrity Badge"),
        new Achievement_t(Achievement.BADGE_GLOBETROTTER, "Globetrotter Is You!", "You obtained the Globetrotter Badge"),
        new Achievement_t(Achievement.BADGE_WANDERLUST, "Wanderlust Is You!", "You obtained the Wanderlust Badge"),
        new Achievement_t(Achievement.BADGE_GLITTERATI, "Glitterati Is You!", "You obtained the Glitterati Badge"),
        new Achievement_t(Achievement.BADGE_VIRTUOSO, "Virtuoso Is You!", "You obtained the Virtuoso Badge"),
        new Achievement_t(Achievement.BADGE_LEGEND, "LEGENDARY", "You obtained the LEGEND Badge"),
        
        new Achievement_t(Achievement.BIRD_CLICKER, "The Robin Achievement", "You clicked over 1000 birds")
    };

    //-----------------------------------------------------------------------------
    // Purpose: Hold info about the achievements
    //-----------------------------------------------------------------------------
    private class Achievement_t
    {
        public Achievement m_eAchievementID;
        public string m_strName;
        public string m_strDescription;
        public bool m_bAchieved;

        /// <summary>
        /// Creates an Achievement
        /// </summary>
        /// <param name="achievementID">
        /// The "API Name Progress Stat" used to uniquely identify the achievement.
        /// </param>
        /// <param name="name">
        /// The "Display Name" that will be shown to players in game and on the Steam Community.
        /// </param>
        /// <param name="desc">
        /// The "Description" that will be shown to players in game and on the Steam Community.
        /// </param>
        public Achievement_t(Achievement achievementID, string name, string desc)
        {
            m_eAchievementID = achievementID;
            m_strName = name;
            m_strDescription = desc;
            m_bAchieved = false;
        }
    }

    private string m_Message = string.Empty;

    void Awake()
    {
        // Created in Awake so loads started from other Start methods find the dictionary ready.
        m_savedFileData = new Dictionary<string, string>();
    }

    void Start()
    {
    }

    //-----------------------------------------------------------------------------
    // Purpose: Stats and achievements arrived from Steam
    //-----------------------------------------------------------------------------
    private void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        // Callbacks can arrive only after Initialize, but this guards the direct call from
        // OnSteamUserStatsStored as well.
        if (!SteamManager.Initialized) return;

        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                HelperGlobals.Instance.SendMessage("Received stats and achievements from Steam\n", Constants.DebugType.Message);

                // load achievements
                foreach (Achievement_t ach in m_Achievements)
                {
                    // The enum member name is sent as the API name, so renaming a member breaks
                    // its lookup; on failure m_bAchieved keeps whatever the out parameter left.
                    bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
                    if (ret)
                    {
                        // Display strings from Steam replace the hard-coded ones only when the
                        // lookup succeeded.
                        ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
                        ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
                    }
                    else
                    {
                        HelperGlobals.Instance.SendMessage("SteamUserStats.GetAchievement failed for Achievement " + ach.m_eAchievementID + "\nIs it registered in the Steam Partner site?", Constants.DebugType.Message);
                    }
                }
            }
            else
            {
                HelperGlobals.Instance.SendMessage("RequestStats - failed, " + pCallback.m_eResult, Constants.DebugType.Message);
            }
        }
    }
    
    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
    {
    }

    private void OnSteamAchievementStored(UserAchievementStored_t pCallback, bool bIOFailure)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            // A zero max progress means a full unlock rather than a progress update.
            if (0 == pCallback.m_nMaxProgress)
            {
                HelperGlobals.Instance.SendMessage("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!", Constants.DebugType.Message);
            }
            else
            {
                HelperGlobals.Instance.SendMessage("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")", Constants.DebugType.Message);
            }
        }
    }

    private void OnSteamUserStatsStored(UserStatsStored_t pCallback, bool bIOFailure)
    {
        // we may get callbacks for other games' stats arriving, ignore them
        if ((ulong)m_GameID == pCallback.m_nGameID)
        {
            if (EResult.k_EResultOK == pCallback.m_eResult)
            {
                HelperGlobals.Instance.SendMessage("StoreStats - success", Constants.DebugType.Message);
            }
            else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
            {
                HelperGlobals.Instance.SendMessage("StoreStats - some failed to validate", Constants.DebugType.Message);
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                UserStatsReceived_t callback = new UserStatsReceived_t();
                callback.m_eResult = EResult.k_EResultOK;
                callback.m_nGameID = (ulong)m_GameID;
                OnUserStatsReceived(callback);
            }
            else
            {
                HelperGlobals.Instance.SendMessage("StoreStats - failed, " + pCallback.m_eResult, Constants.DebugType.Message);
            }
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: Unlock the ID of the achievement on Steam servers.
    //-----------------------------------------------------------------------------
    public bool SetAchievement(Constants.UnlockId unlockId)
    {
        string name = unlockId.ToString();
        return SetAchievement(name);
    }

    public bool SetAchievement(string name)
    {
        // Upper-casing lets Constants.UnlockId names of any case match the upper-case enum API
        // names.
        name = name.ToUpper();

        // Set achievement on Steam servers.
        SteamUserStats.SetAchievement(name);

        // StoreStats uploads the change; without it the unlock stays local until the next store.
        // The result is not checked, so this always returns true.
        SteamUserStats.StoreStats();
        return true;
    }

    public Dictionary<string, string> GetSavedCloudFiles()
    {
        return m_savedFileData;
    }

    public void LoadFromSteamCloud(string fileName)
    {
        // Reads at most 25000 bytes from offset 0; larger files are truncated.
        m_FileReadAsyncHandle = SteamRemoteStorage.FileReadAsync(fileName, 0, 25000);
        m_FileReadName = fileName;
        // Binding the handle routes the completion to OnRemoteStorageFileReadAsyncComplete; a new
        // load rebinds it, so only the latest read is delivered.
        m_UserFileLoaded.Set(m_FileReadAsyncHandle);
        print(string.Concat(new object[]
        {
            "FileReadAsync(", 
            fileName, 
            ", 0, ", 
            25000u, 
            ") - ", 
            m_FileReadAsyncHandle.ToString()
        }));
    }

    private void OnRemoteStorageFileReadAsyncComplete(RemoteStorageFileReadAsyncComplete_t pCallback, bool bIOFailure)
    {
        Debug.Log("[1332 - RemoteStorageFileReadAsyncComplete] - " + pCallback.m_hFileReadAsync + " -- "
            + pCallback.m_eResult + " -- " + pCallback.m_nOffset + " -- " + pCallback.m_cubRead);
        if (pCallback.m_eResult == EResult.k_EResultOK)
        {
            // The buffer is at least 2500 bytes, so a short file leaves trailing zero bytes.
            byte[] data = new byte[Math.Max(2500, (int)pCallback.m_cubRead)];
            bool flag = SteamRemoteStorage.FileReadAsyncComplete(pCallback.m_hFileReadAsync, data, pCallback.m_cubRead);
            print("FileReadAsyncComplete(m_FileReadAsyncHandle, Data, pCallback.m_cubRead) : " + flag);

            if (flag)
            {
                m_Message = Encoding.UTF8.GetString(data, (int)pCallback.m_nOffset, (int)pCallback.m_cubRead);
                // Only the bytes read, without the buffer's trailing zero bytes.
                string dataToStore = m_Message;

                // Keyed by the name of the file read; reading a file again replaces its entry.
                m_savedFileData[m_FileReadName] = HelperGlobals.Instance.SimpleEncryptDecrypt(dataToStore);
            }
        }
    }

    public int GetSteamIdInt()
    {
        // Casting the 64-bit ID to int keeps only the low 32 bits and can yield a negative value.
        int id = (int)SteamUser.GetSteamID().m_SteamID;
        
        return id;
    }

    public int GetXORKey()
    {
        // Result lies in -311..311, negative when the truncated ID is negative.
        return GetSteamIdInt() % 312;
    }

    public void SaveToSteamCloud(string fileName, string data)
    {
        // UTF-8, as loading decodes it. The call handle is bound to m_UserFileSaved, so
        // OnSteamUserFileSaved reports the write.
        m_UserFileSaved.Set(SteamRemoteStorage.FileWriteAsync(fileName, Encoding.UTF8.GetBytes(data), 25000));
    }

    private void OnSteamUserFileSaved(RemoteStorageFileWriteAsyncComplete_t param, bool bIOFailure)
    {
        if (param.m_eResult == EResult.k_EResultOK)
        {
            HelperGlobals.Instance.SendMessage("file saved successfully", Constants.DebugType.Message);
        }
        else
        {
            HelperGlobals.Instance.SendMessage("file was not saved correctly", Constants.DebugType.Message);
        }
    }

    //-----------------------------------------------------------------------------
    // Purpose: First time initialize code ( e.g. callbacks )
    //-----------------------------------------------------------------------------
    public void Initialize()
    {
        // Without a running Steam client every later Steam call would fail, so registration is
        // skipped and the user is told.
        if (!SteamManager.Initialized)
        {
            GuiGlobals.Instance.ShowLessSimpleMessage("Please make sure you are on Steam and that your Pixel Shopkeeper installation folder is not set to Read-Only and allows Write access for Autosave files", "xmark", "Error Initializing Game - Must be Connected to Steam!", true, null);
            return;
        }

        // m_GameID must be set before callbacks register, since every handler filters on it.
        m_GameID = new CGameID(SteamUtils.GetAppID());

        m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        // Steam posts these as callbacks (StoreStats returns no call handle to bind a CallResult to).
        m_UserStatsStored = Callback<UserStatsStored_t>.Create(p => OnSteamUserStatsStored(p, false));
        m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(p => OnSteamAchievementStored(p, false));
        
        m_UserFileSaved = CallResult<RemoteStorageFileWriteAsyncComplete_t>.Create(OnSteamUserFileSaved);
        m_UserFileLoaded = CallResult<RemoteStorageFileReadAsyncComplete_t>.Create(OnRemoteStorageFileReadAsyncComplete);

        // Get info from Steam
        string strPersonaName = SteamFriends.GetPersonaName();

        HelperGlobals.Instance.SendMessage("Steam name: " + strPersonaName, Constants.DebugType.Message);

        //get any achievements from the server
        SteamUserStats.RequestCurrentStats();
    }
}
