/// <summary>
/// Records level merit progress in the manager's mCompletedMeritsList, keyed by MeritName, and
/// leaves an entry that is already stored and finished untouched. Otherwise the profile's current
/// level is written into the stored entry, which is also marked modified and takes the incoming
/// merit's iconPath. If no entry exists, the incoming merit itself is stored after it receives the
/// level and the modified flag. The merit argument must be a GrPlayerLevelMerit, because the cast
/// throws otherwise.
/// </summary>
public class GrPlayerLevelMeritManager : GrMeritManagerBase
{
    public GrPlayerLevelMeritManager () : base ( GrMeritsManager.MeritType.PlayerLevel ) {}
    
    public override void checkMeritCompletionInfo ( GrMerits merit, GrAnimal animal, GrMeritsManager.MeritType MeritType, InventoryItem item, 
                                                         GrPickUpItem pickUpItem, GrConsumedItem consumedItem, int count )
    {
        GrPlayerLevelMerit playerLevelMerit = ( GrPlayerLevelMerit )merit;
        
        // if we already have this merit and it's complete nothing to do.
        if (mCompletedMeritsList.ContainsKey (playerLevelMerit.MeritName) && mCompletedMeritsList[playerLevelMerit.MeritName].MeritFinished)
        {
            return;
        }

        int newPlayerLevel = (int)Main.instance.playerProfile.xpManager.currentLevel;

        // our local list contains this merit add it.
        if(mCompletedMeritsList.ContainsKey (playerLevelMerit.MeritName))
        {
            (( GrPlayerLevelMerit )mCompletedMeritsList[playerLevelMerit.MeritName]).TotalPlayerLevel = newPlayerLevel;
            mCompletedMeritsList[playerLevelMerit.MeritName].MeritModified = true;
            mCompletedMeritsList[playerLevelMerit.MeritName].iconPath = playerLevelMerit.iconPath;
        }
        else
        {
            playerLevelMerit.TotalPlayerLevel = newPlayerLevel;
            playerLevelMerit.MeritModified = true;
            mCompletedMeritsList.Add (playerLevelMerit.MeritName, playerLevelMerit);
        }
    }
}
