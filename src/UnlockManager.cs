/*
 * Keeps the saved progress and purchase state in PlayerPrefs behind a lazily created singleton. It
 * covers the current and unlocked map level, purchase flags keyed by the IAP ID strings, and
 * 24-hour unlocks stored as tick timestamps. The Get methods combine these sources: a full-version
 * purchase unlocks everything, the content and level purchases unlock their categories, and
 * otherwise an ID-based video unlock counts only within 24 hours. Counters for rate-us and
 * completed levels sit in the same store.
 */
using UnityEngine;

/// <summary>
/// 解锁管理器
/// </summary>
public class UnlockManager
{
    public static string downloadLink = string.Empty;

    /// <summary>
    /// Created on the first access to instance and reused after that.
    /// </summary>
    private static UnlockManager m_instance;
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

    public const string Level1 = "Level1";
    public const string Level2 = "Level2";
    public const string Level3 = "Level3";
    public const string Level4 = "Level4";
    public const string Level5 = "Level5";
    public const string Level6 = "Level6";

    /// <summary>
    /// 当前可玩地图
    /// </summary>
    public static int currentLv = 1;

    //iap事件
    public static string full_version = "full_version";
    public static string all_content = "all_content";
    public static string all_level = "all_level";
    /// <summary>
    /// These values double as PlayerPrefs keys; LaunchPageManager replaces them with the platform's
    /// IAP IDs before any purchase flag is read.
    /// </summary>
    public static string no_ads = "no_ads";

    /// <summary>
    /// 初始化解锁（总）
    /// </summary>
    /// <returns></returns>
    public void Init()
    {
        currentLv = PlayerPrefs.GetInt("CurrentLv", 1);
    }

    public void SaveCurrentlv()
    {
        PlayerPrefs.SetInt("CurrentLv", currentLv);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// 地图解锁(关卡)
    /// </summary>
    /// <returns></returns>
    public int GetUnlockMapLevel()
    {
        return PlayerPrefs.GetInt("UnlockMapLevel", 1);
    }

    public void SetMapLevel(int value)
    {
        // Only ever raises the stored level. For example, if 3 is stored, a value of 2 changes
        // nothing and 6 stores 6.
        if (GetUnlockMapLevel() < value)
        {
            PlayerPrefs.SetInt("UnlockMapLevel", value);
            PlayerPrefs.Save();
        }
    }
    public void ResetMapLevel()
    {
        // Clears only the level progress; purchase flags and timed unlocks are kept.
        PlayerPrefs.SetInt("UnlockMapLevel", 1);
        PlayerPrefs.SetInt("CurrentLv", 1);
        PlayerPrefs.Save();

        currentLv = 1;
    }

    /// <summary>
    /// 完整版IAP
    /// </summary>
    /// <returns></returns>
    public bool GetUnlockFullVersion()
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }

        // Owning both the all-content and all-level purchases plus ad removal counts as the full
        // version.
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

        // Buying the full version also raises the unlocked map level to 6.
        SetMapLevel(6);
    }

    /// <summary>
    /// 全部内容解锁IAP
    /// </summary>
    /// <returns></returns>
    public bool GetUnlockAllContent()
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }
        if (PlayerPrefs.GetInt(all_content, 0) == 1)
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

    /// <summary>
    /// 全部关卡解锁IAP
    /// </summary>
    /// <returns></returns>
    public bool GetUnlockAllLevel()
    {
        if (PlayerPrefs.GetInt(full_version, 0) == 1)
        {
            return true;
        }
        if (PlayerPrefs.GetInt(all_level, 0) == 1)
        {
            return true;
        }

        return false;
    }

    public void SaveUnlockAllLevel()
    {
        PlayerPrefs.SetInt(all_level, 1);
        PlayerPrefs.Save();

        SetMapLevel(6);
    }

    /// <summary>
    /// 地图(场景)可玩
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

        // Scene IDs hold an int flag written by SaveMapSceneUnlocked, unlike the tick strings used
        // by the timed unlocks.
        return PlayerPrefs.GetInt(id, 0) > 0;
    }

    public void SaveMapSceneUnlocked(string id)
    {
        PlayerPrefs.SetInt(id, 1);

        PlayerPrefs.Save();
    }

    /// <summary>
    /// 根据侧边工具栏图标判断解锁状态
    /// </summary>
    /// <param name="icon"></param>
    /// <returns></returns>
    public bool GetSideIconUnlockStatus(ToolIconButton icon)
    {
        if (GetUnlockFullVersion())
        {
            return true;
        }

        // The content purchase only unlocks icons tagged Full_Decora, and the level purchase only
        // unlocks those tagged Full_Level.
        if ((icon.iapShopType == IapPopUp.IapShopType.Full_Decora) && PlayerPrefs.GetInt(all_content, 0) == 1)
        {
            return true;
        }

        if ((icon.iapShopType == IapPopUp.IapShopType.Full_Level) && PlayerPrefs.GetInt(all_level, 0) == 1)
        {
            return true;
        }

        if (icon.lockType == ToolIconButton.LockType.Video)
        {
            if (!string.IsNullOrEmpty(icon.id) && PlayerPrefs.HasKey(icon.id))
            {
                //时间判断
                long temp = long.Parse(PlayerPrefs.GetString(icon.id));
                // Ticks are 100 ns, so multiplying by 1e-7 gives seconds and dividing by 3600
                // gives hours; for example, 3.6e11 ticks elapsed gives 10 h, which is still
                // unlocked. The value is based on local DateTime.Now, so changing the device clock
                // moves the window.
                float usetime = (System.DateTime.Now.Ticks - temp) * 0.0000001f / 3600f;
                if (usetime < 24f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool GetSpriteUnlockStatus(SpriteTouchLock icon)
    {
        if (GetUnlockFullVersion())
        {
            return true;
        }

        if ((icon.iapShopType == IapPopUp.IapShopType.Full_Decora) && PlayerPrefs.GetInt(all_content, 0) == 1)
        {
            return true;
        }

        if ((icon.iapShopType == IapPopUp.IapShopType.Full_Level) && PlayerPrefs.GetInt(all_level, 0) == 1)
        {
            return true;
        }

        if (icon.lockType == SpriteTouchLock.LockType.Video)
        {
            if (!string.IsNullOrEmpty(icon.id) && PlayerPrefs.HasKey(icon.id))
            {
                //时间判断
                long temp = long.Parse(PlayerPrefs.GetString(icon.id));
                float usetime = (System.DateTime.Now.Ticks - temp) * 0.0000001f / 3600f;
                if (usetime < 24f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 存储侧边工具栏图标解锁状态
    /// </summary>
    /// <param name="icon"></param>
    public void SaveSideIconUnlock(ToolIconButton icon)
    {
        if (!string.IsNullOrEmpty(icon.id))
        {
            // Saves the current time as ticks, which starts a new 24-hour window; an empty id is
            // ignored.
            PlayerPrefs.SetString(icon.id, System.DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }

    public void SaveSpriteIconUnlock(SpriteTouchLock icon)
    {

        if (!string.IsNullOrEmpty(icon.id))
        {
            PlayerPrefs.SetString(icon.id, System.DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// 根据id判断解锁状态
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool GetIDUnlockStatus(string id)
    {
        if (PlayerPrefs.HasKey(id))
        {
            //时间判断
            long temp = long.Parse(PlayerPrefs.GetString(id));
            // Unlike the icon checks, this applies only the 24-hour rule and no purchase flags.
            float usetime = (System.DateTime.Now.Ticks - temp) * 0.0000001f / 3600f;
            if (usetime < 24f)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 根据id存储解锁
    /// </summary>
    /// <param name="id"></param>
    public void SaveById(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            PlayerPrefs.SetString(id, System.DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// 判断工具图标解锁状态
    /// </summary>
    /// <param name="icon"></param>
    /// <returns></returns>
    public bool GetToolUnlockStatus(BaseTool icon)
    {
        if (GetUnlockFullVersion())
        {
            return true;
        }

        // Tools depend only on the level purchase, whatever their shop type.
        if (PlayerPrefs.GetInt(all_level, 0) == 1)
        {
            return true;
        }

        if (icon.lockType == BaseTool.LockType.Video)
        {
            if (!string.IsNullOrEmpty(icon.id) && PlayerPrefs.HasKey(icon.id))
            {
                //时间判断
                long temp = long.Parse(PlayerPrefs.GetString(icon.id));
                float usetime = (System.DateTime.Now.Ticks - temp) * 0.0000001f / 3600f;
                if (usetime < 24f)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 存储图标解锁状态
    /// </summary>
    /// <param name="icon"></param>
    public void SaveToolUnlock(BaseTool icon)
    {
        if (!string.IsNullOrEmpty(icon.id))
        {
            PlayerPrefs.SetString(icon.id, System.DateTime.Now.Ticks.ToString());
            PlayerPrefs.Save();
        }
    }



    public void SaveRateused()
    {
        PlayerPrefs.SetInt("rate_us", 1);
        PlayerPrefs.Save();
    }

    public bool GetRateused()
    {
        return (PlayerPrefs.GetInt("rate_us", 0) == 1);
    }

    public void SaveLvCompleteCount()
    {
        // Reads and rewrites the stored count, so each call adds exactly one.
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
