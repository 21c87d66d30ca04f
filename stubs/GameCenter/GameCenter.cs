// Stand-in for the Game Center plugin (GameCenterManager and its data types): not signed in; nothing here calls Game Center, so no answer is ever raised.
using System;
using System.Collections.Generic;

public class GameCenterPlayer
{
    public string playerId;
    public string alias;
}

public class GameCenterScore
{
    public string playerId;
    public string alias;
    public int rank;
    public int value;
    public bool isFriend;
}

public class GameCenterLeaderboard { }
public class GameCenterAchievement { }
public class GameCenterAchievementMetadata { }

public static class GameCenterManager
{
    public static event Action playerAuthenticated;
    public static event Action<string> playerFailedToAuthenticate;
    public static event Action playerLoggedOut;
    public static event Action<List<GameCenterPlayer>> playerDataLoaded;
    public static event Action<string> loadPlayerDataFailed;
    public static event Action<List<GameCenterLeaderboard>> categoriesLoaded;
    public static event Action<string> loadCategoryTitlesFailed;
    public static event Action<string> reportScoreFinished;
    public static event Action<string> reportScoreFailed;
    public static event Action<List<GameCenterScore>> scoresLoaded;
    public static event Action<string> retrieveScoresFailed;
    public static event Action<List<GameCenterScore>> scoresForPlayerIdLoaded;
    public static event Action<string> retrieveScoresForPlayerIdFailed;
    public static event Action<string> playerWorldRankReceived;
    public static event Action<string> reportAchievementFinished;
    public static event Action<string> reportAchievementFailed;
    public static event Action<List<GameCenterAchievement>> achievementsLoaded;
    public static event Action<string> loadAchievementsFailed;
    public static event Action resetAchievementsFinished;
    public static event Action<string> resetAchievementsFailed;
    public static event Action<List<GameCenterAchievementMetadata>> achievementMetadataLoaded;
    public static event Action<string> retrieveAchievementMetadataFailed;
}
