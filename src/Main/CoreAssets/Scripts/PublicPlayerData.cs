/// <summary>
/// Names the keys of a player's public data. eUint lists unsigned counters such as currencies, XP,
/// energy, play totals, social flags and death count, and eStr lists the skeleton and skin type
/// strings. Both enums are passed as PlayerData's type arguments.
/// </summary>
public class PublicPlayerData : PlayerData<PublicPlayerData.eUint, PublicPlayerData.eStr>
{
    public enum eStr
    {
        SkeletonType,
        SkinType
    }

    public enum eUint
    {
        HardCurrency,
        SoftCurrency,
        HardCurrencySpent,
        SoftCurrencySpent,
        Xp,
        Energy,
        TotalExcursionsPlayed,
        TotalHunts,
        TotalKills,
        TotalHits,
        TotalMisses,
        TotalShots,
        DailyBonusDay,
        StampedeWaveCount,
        ScheduledNotifications,
        FaceBookOptionProvided,
        FaceBookActive,
        TwitterOptionProvided,
        TwitterActive,
        KnifeConsumablesProvided,
        PlayerDeadCount
    }
}
