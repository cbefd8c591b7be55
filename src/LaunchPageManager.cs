/*
 * Boots the game. It caps the frame rate, turns off multi-touch and chooses which set of purchase
 * IDs UnlockManager uses. It then loads the saved level, applies the stored audio setting and
 * starts loading the home page.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// 介绍 : 游戏启动文件，加载并显示过场loading界面，设置背景音乐音量，把游戏存储数据读取
/// </summary>
public class LaunchPageManager : MonoBehaviour
{

    //IAP商品ID记录
    /// <summary>
    /// 完整版
    /// </summary>
    [Header("ios iap id")]
    public string ios_full_version = string.Empty;
    /// <summary>
    /// 全部内容
    /// </summary>
    public string ios_all_content = string.Empty;
    /// <summary>
    /// 全部关卡
    /// </summary>
    public string ios_all_level = string.Empty;
    /// <summary>
    /// 去广告
    /// </summary>
    public string ios_no_ads = string.Empty;

    /// <summary>
    /// 完整版
    /// </summary>
    [Header("google play iap id")]
    public string gp_full_version = string.Empty;
    /// <summary>
    /// 全部内容
    /// </summary>
    public string gp_all_content = string.Empty;
    /// <summary>
    /// 全部关卡
    /// </summary>
    public string gp_all_level = string.Empty;
    /// <summary>
    /// 去广告
    /// </summary>
    public string gp_no_ads = string.Empty;

    /// <summary>
    /// 完整版
    /// </summary>
    [Header("amazon iap id")]
    public string amazon_full_version = string.Empty;
    /// <summary>
    /// 全部内容
    /// </summary>
    public string amazon_all_content = string.Empty;
    /// <summary>
    /// 全部关卡
    /// </summary>
    public string amazon_all_level = string.Empty;
    /// <summary>
    /// 去广告
    /// </summary>
    public string amazon_no_ads = string.Empty;

    /// <summary>
    /// The iOS IDs are the default on every platform. On Android they are replaced by the gp_ or
    /// amazon_ set, because UnlockManager uses these strings as PlayerPrefs keys for purchase
    /// flags.
    /// </summary>
    [Header("Other")]
    /// <summary>
    /// 背景音乐音量
    /// </summary>
    [Range(0.1f, 1.0f)]
    public float bgVolume = 1.0f;


    IEnumerator Start()
    {
        #region 设置
        //FPS锁定为60
        Application.targetFrameRate = 60;
        
        //是否启用屏蔽多点触控
        Input.multiTouchEnabled = false;

        //IAP赋值
        UnlockManager.full_version = ios_full_version.Trim();
        UnlockManager.all_content = ios_all_content.Trim();
        UnlockManager.all_level = ios_all_level.Trim();
        UnlockManager.no_ads = ios_no_ads.Trim();

        // Reads the saved current level into the static UnlockManager.currentLv.
        UnlockManager.instance.Init();

        if (Application.platform == RuntimePlatform.Android)
        {
            // Reads the static int platformCode from the Java-side IAP manager object; a value of
            // 32 selects the gp_ IDs and any other value selects the amazon_ IDs.
            int platformCode = AndroidHelper.getIapManagerAndroidObject().GetStatic<int>("platformCode");
            if (platformCode == 32)
            {
                UnlockManager.full_version = gp_full_version.Trim();
                UnlockManager.all_content = gp_all_content.Trim();
                UnlockManager.all_level = gp_all_level.Trim();
                UnlockManager.no_ads = gp_no_ads.Trim();
            }
            else
            {
                UnlockManager.full_version = amazon_full_version.Trim();
                UnlockManager.all_content = amazon_all_content.Trim();
                UnlockManager.all_level = amazon_all_level.Trim();
                UnlockManager.no_ads = amazon_no_ads.Trim();
            }
        }

        // A short pause before the audio is set up and loading starts.
        yield return new WaitForSeconds(0.12f);
        #endregion

        #region audio
        // The stored int becomes the listener volume, so 1 (the default when nothing is saved)
        // plays at full volume and 0 mutes.
        AudioListener.volume = PlayerPrefs.GetInt("audio", 1);
        AudioManager.Instance.bgMusicVolume = bgVolume;
        #endregion

        //加载主界面
        Loading loading = Loading.Create("HomePage", 0);
        // Set on the loading object right after it is created so that it knows this is the launch
        // transition and uses a 2 s delay.
        loading.isLaunchLoading = true;
        loading.nextDelay = 2f;
    }
}
