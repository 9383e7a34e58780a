/*
 * Keeps unlock and progress state in PlayerPrefs behind a lazily created singleton. The purchase
 * flags for full version, all content and all levels unlock what they cover for good. Scenes, side
 * icons and tools can also be unlocked for 24 hours by storing the current time in ticks under
 * their id and comparing it on each check. It also tracks the current and highest unlocked map
 * level, a rate-us flag and a count of completed levels, and each setter saves PlayerPrefs at
 * once.
 */
using UnityEngine;
using static GalneTor.GameKit;
using System;
using DragonBones;
public class UnlockManager
{
    static UnlockManager m_instance;
    /// <summary>
    /// Created on first access; the static field keeps the same instance across scene loads.
    /// </summary>
    public static UnlockManager instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new UnlockManager();
            }
            return m_instance;
        }
    }
    public const string Level1 = "SceneLevel1";
    public const string Level2 = "SceneLevel2";
    public const string Level3 = "SceneLevel3";
    public const string Level4 = "SceneLevel4";
    public const string Level5 = "SceneLevel5";
    public const string Level6 = "SceneLevel6";
    public const string Level7 = "SceneLevel7";
    /// <summary>
    /// Static, so it is shared by all callers, and it holds the saved value only after Init has
    /// run.
    /// </summary>
    public static int currentLv = 1;
    /// <summary>
    /// These names double as the PlayerPrefs keys of the purchase flags; a flag counts as set only
    /// when its stored int is exactly 1.
    /// </summary>
    public static string full_version = "full_version";
    public static string all_content = "all_content";
    public static string all_level = "all_level";
    public static string no_ads = "no_ads";
    public static string downloadLink = "http://";
    /// <summary>
    /// Falls back to level 1 when nothing is saved.
    /// </summary>
    public void Init()
    {
        currentLv = PlayerPrefs.GetInt("CurrentLv", 1);
    }

    public void SaveCurrentlv()
    {
        PlayerPrefs.SetInt("CurrentLv", currentLv);
        PlayerPrefs.Save();
    }

    public int GetUnlockMapLevel()
    {
        return PlayerPrefs.GetInt("UnlockMapLevel",1);
    }

    /// <summary>
    /// Only ever raises the stored level; a lower or equal value is ignored, so going back needs
    /// ResetMapLevel.
    /// </summary>
    public void SetMapLevel(int value)
    {
        if (GetUnlockMapLevel()<value)
        {
            PlayerPrefs.SetInt("UnlockMapLevel",value);
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Resets both the highest unlocked level and the current level to 1 and writes them together.
    /// </summary>
    public void ResetMapLevel()
    {
        PlayerPrefs.SetInt("UnlockMapLevel", 1);
        currentLv = 1;
        PlayerPrefs.SetInt("CurrentLv",currentLv);
        PlayerPrefs.Save();
    }


    /// <summary>
    /// True when the full-version flag is set, or when all three separate purchases hold: all
    /// content, all levels and ad removal by in-app purchase.
    /// </summary>
    public bool GetUnlockFullVersion()
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }
        if (PlayerPrefs.GetInt(all_content, 0) == 1 && PlayerPrefs.GetInt(all_level, 0) == 1 && PluginManager.Instance.IsAdRemovedByIAP)
        {
            return true;
        }
        
        return false;
    }

    public void SaveUnlockFullVersion()
    {
        PlayerPrefs.SetInt(full_version, 1);
        PlayerPrefs.Save();
    }

    public bool GetUnlockAllContent()
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }
        if (PlayerPrefs.GetInt(all_content, 0) == 1 )
        {
            return true;
        }
        return false;
    }

    public void SaveUnlockAllContent()
    {
        PlayerPrefs.SetInt(all_content, 1);
        PlayerPrefs.Save();
    }

    public bool GetUnlockAllLevel()
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }
        if (PlayerPrefs.GetInt(all_level, 0) == 1 )
        {
            return true;
        }
        return false;
    }

    public void SaveUnlockAllLevel()
    {
        PlayerPrefs.SetInt(all_level, 1);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The id is a PlayerPrefs key holding the tick count written by SaveMapSceneUnlocked or
    /// SaveById.
    /// </summary>
    public bool GetMapSceneUnlockStatus(string id)
    {
        if (GetUnlockFullVersion())
        {
            return true;
        }
        if (GetUnlockAllLevel())
        {
            return true;
        }
        if (PlayerPrefs.HasKey(id) )
        {
            // long.Parse throws if the value stored under this key is not a number.
            var preTick = long.Parse(PlayerPrefs.GetString(id));
            var newTick = System.DateTime.Now.Ticks;
            // Ticks are 100 ns, so multiplying by 1e-7 gives seconds and dividing by 3600 gives
            // hours; 10 hours later the difference is 360,000,000,000 ticks, which gives 10, under
            // 24.
            if ((newTick - preTick) * 0.0000001f / 3600 < 24)
            {
                return true;
            }
        }
        return false;
    }

    public void SaveMapSceneUnlocked(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            PlayerPrefs.SetString(id, System.DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Decoration icons follow the all-content flag and level icons follow the all-levels flag;
    /// only video-locked icons with an id can use the 24-hour timestamp.
    /// </summary>
    public bool GetSideIconUnlockStatus(ToolIconButton icon)
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }
        if (icon.iapShopType == IapPopUp.IapShopType.Full_Decora && PlayerPrefs.GetInt(all_content, 0) == 1)
        {
            return true;
        }
        if (icon.iapShopType == IapPopUp.IapShopType.Full_Level && PlayerPrefs.GetInt(all_level, 0) == 1)
        {
            return true;
        }
        if (icon.lockType == ToolIconButton.LockType.Video && !string.IsNullOrEmpty(icon.id))
        {
            if (PlayerPrefs.HasKey(icon.id))
            {
                var preTick = long.Parse(PlayerPrefs.GetString(icon.id));
                var newTick = System.DateTime.Now.Ticks;
                if ((newTick - preTick) * 0.0000001f / 3600 < 24)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void SaveSideIconUnlock(ToolIconButton icon)
    {
        if (!string.IsNullOrEmpty(icon.id))
        {
            PlayerPrefs.SetString(icon.id, System.DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Writes the same timestamp as SaveMapSceneUnlocked, so any id saved here passes the 24-hour
    /// check in GetMapSceneUnlockStatus.
    /// </summary>
    public void SaveById(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            PlayerPrefs.SetString(id, System.DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Unlike side icons, tools ignore the all-content flag, and the all-levels flag alone unlocks
    /// every tool.
    /// </summary>
    public bool GetToolUnlockStatus(BaseTool icon)
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }
        if (PlayerPrefs.GetInt(all_level, 0) == 1)
        {
            return true;
        }
        if (icon.lockType == BaseTool.LockType.Video && !string.IsNullOrEmpty(icon.id))
        {
            if (PlayerPrefs.HasKey(icon.id))
            {
                var preTick = long.Parse(PlayerPrefs.GetString(icon.id));
                var newTick = System.DateTime.Now.Ticks;
                if ((newTick - preTick) * 0.0000001f / 3600 < 24)
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void SaveToolUnlock(BaseTool icon)
    {
        if (!string.IsNullOrEmpty(icon.id))
        {
            PlayerPrefs.SetString(icon.id, System.DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Stored as 1; GetRateused treats any other value, or no value, as not rated.
    /// </summary>
    public void SaveRateused()
    {
        PlayerPrefs.SetInt("rate_us", 1);
        PlayerPrefs.Save();
    }
    public bool GetRateused()
    {
        return (PlayerPrefs.GetInt("rate_us", 0) == 1);
    }

    /// <summary>
    /// Reads the stored count and writes it back plus one, starting from 0 when unset.
    /// </summary>
    public void SaveLvCompleteCount()
    {
        PlayerPrefs.SetInt("lv_complete_count", GetLvCompleteCount() + 1);
        PlayerPrefs.Save();
    }

    public void ResetLvCompleteCount()
    {
        PlayerPrefs.SetInt("lv_complete_count", 0);
        PlayerPrefs.Save();
    }

    public int GetLvCompleteCount()
    {
        return PlayerPrefs.GetInt("lv_complete_count", 0);
    }

}
