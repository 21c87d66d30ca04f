public class GrConsumableMeritManager : GrMeritManagerBase
{
	//Constructor
	public GrConsumableMeritManager() : base(GrMeritsManager.MeritType.Consumable)
	{
	}

    /// <summary>
    /// Records a consumed item against this merit. A finished merit is left untouched; one seen
    /// before is updated in place; otherwise the passed instance itself is counted and stored under
    /// its name.
    /// </summary>
    public override void checkMeritCompletionInfo(GrMerits merit, GrAnimal animal, GrMeritsManager.MeritType MeritType, InventoryItem item, GrPickUpItem pickUpItem, GrConsumedItem consumedItem, int count)
    {
        GrConsumableMerits consumableMerit = (GrConsumableMerits)merit;
        //see if the Merit is already in the list and made
        if ((mCompletedMeritsList.ContainsKey(consumableMerit.MeritName)) && (mCompletedMeritsList[consumableMerit.MeritName].MeritFinished))
        {
            //dont do any thing
            return;
        }
        else if (mCompletedMeritsList.ContainsKey(consumableMerit.MeritName))
        {
            //update the current entry
            ((GrConsumableMerits)mCompletedMeritsList[consumableMerit.MeritName]).updateConsumableEntity(consumedItem);
            // Only the icon path is copied from the incoming merit; the stored counts are kept.
            mCompletedMeritsList[consumableMerit.MeritName].iconPath = consumableMerit.iconPath;
        }
        else
        {
            //add to the list
            consumableMerit.updateConsumableEntity(consumedItem);
            mCompletedMeritsList.Add(consumableMerit.MeritName, consumableMerit);
        }
    }
}
