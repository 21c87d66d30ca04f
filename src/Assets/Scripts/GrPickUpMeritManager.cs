/*
 * Tracks progress on pick-up merits. Each reported pickup either adds one to the stored count of a
 * merit already in mCompletedMeritsList, or stores the passed merit with a count of 1 if the item
 * is valid for it. Every stored final merit that this item does not match and that is still below
 * its target then gets resetPickCountMerit called.
 */
using System.Collections.Generic;

public class GrPickUpMeritManager : GrMeritManagerBase
{
    public GrPickUpMeritManager() : base(GrMeritsManager.MeritType.PickUp) { }

    public override void checkMeritCompletionInfo(GrMerits merit, GrAnimal animal, GrMeritsManager.MeritType MeritType, InventoryItem item, GrPickUpItem pickUpItem, GrConsumedItem consumedItem, int count)
    {
        GrPickUpMerits localPickUpMerit = (GrPickUpMerits)merit;
        if (pickUpItem == null)
        {
            // can't figure out what item was picked up
            return;
        }
        // A finished merit returns here, so the reset loop below is skipped too.
        if (mCompletedMeritsList.ContainsKey(localPickUpMerit.MeritName) && mCompletedMeritsList[localPickUpMerit.MeritName].MeritFinished == true)
        {
            return;
        }
        else if (mCompletedMeritsList.ContainsKey(localPickUpMerit.MeritName) && localPickUpMerit.getValidPickUpItem(pickUpItem))
        {
            ((GrPickUpMerits)mCompletedMeritsList[localPickUpMerit.MeritName]).CurrentCount += 1;
            mCompletedMeritsList[localPickUpMerit.MeritName].MeritModified = true;
            mCompletedMeritsList[localPickUpMerit.MeritName].iconPath = localPickUpMerit.iconPath;   // assign the icon path
        }
        else
        {
            if (localPickUpMerit.getValidPickUpItem(pickUpItem))
            {
                localPickUpMerit.CurrentCount = 1;
                localPickUpMerit.MeritModified = true;
                // The passed merit object itself is stored, so later pickups update it: the first
                // valid pickup sets CurrentCount to 1, and the next valid one makes it 2.
                mCompletedMeritsList.Add(localPickUpMerit.MeritName, localPickUpMerit);
            }
        }

        // reset any other pick up merits that weren't chosen as the currentPickupMerit
        foreach (KeyValuePair<string, GrMerits> mCompMeritKVP in mCompletedMeritsList)
        {
            // Merits that have already reached TargetCount are never reset.
            if (mCompMeritKVP.Value.FinalMerit && !((GrPickUpMerits)mCompMeritKVP.Value).getValidPickUpItem(pickUpItem) &&
               ((GrPickUpMerits)mCompMeritKVP.Value).CurrentCount < ((GrPickUpMerits)mCompMeritKVP.Value).TargetCount)
            {
                ((GrPickUpMerits)mCompMeritKVP.Value).resetPickCountMerit();
            }
        }
    }
}
