/// <summary>
/// Ad kinds. Interstitial and RewardedVideo are other names of INTERTITIAL and REWARDED_VIDEO.
/// </summary>
public enum AdType
{
    BANNER,
    INTERTITIAL,
    REWARDED_VIDEO,
    CROSSPROM,
    Interstitial = INTERTITIAL,
    RewardedVideo = REWARDED_VIDEO,
}
