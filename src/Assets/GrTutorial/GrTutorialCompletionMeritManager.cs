/// <summary>
/// GrTutorialCompletionMerit Manager
/// </summary>
public class GrTutorialCompletionMeritManager : GrMeritManagerBase
{
    public GrTutorialCompletionMeritManager()
        : base(GrMeritsManager.MeritType.Tutorial)
    {
    }

    /// <summary>
    /// The cast requires a GrTutorialCompletionMerit. The first call for a merit name marks it
    /// finished and records it; later calls for that name change nothing.
    /// </summary>
    public override void checkMeritCompletionInfo(GrMerits merit, GrAnimal animal, GrMeritsManager.MeritType MeritType, InventoryItem item, GrPickUpItem pickUpItem, GrConsumedItem consumedItem, int count)
    {
        GrTutorialCompletionMerit currMerit = (GrTutorialCompletionMerit)merit;

        // find on already complete merit list
        if (mCompletedMeritsList.ContainsKey(currMerit.MeritName) == false)
        {
            currMerit.updateTutorialCompletion();
            mCompletedMeritsList.Add(currMerit.MeritName, currMerit);
        }
    }

}
