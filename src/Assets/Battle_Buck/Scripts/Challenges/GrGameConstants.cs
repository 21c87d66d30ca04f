// Constants of the game's rules.
public static class GrGameConstants
{
    // Challenges of the current group that are active at once (the challenge panel's rows).
    public const int kTotalNumberOfActiveChallenges = 3;
}
