namespace Belravio
{
    public enum IAPProduct
    {
        remove_ads
    }

    public enum AdCategory
    {
        game_over_interstitial
    }
}

namespace Belravio.Audio
{
    /// <summary>
    /// In the order of AudioConfig's SE list.
    /// </summary>
    public enum SE
    {
        se_game_start,
        se_game_jump,
        se_game_land_wav,
        se_get_star,
        se_burst,
        se_best_score
    }

    /// <summary>
    /// In the order of AudioConfig's BGM list.
    /// </summary>
    public enum BGM
    {
        bgm_game_01,
        bgm_game_02,
        bgm_game_03,
        bgm_game_04
    }
}
