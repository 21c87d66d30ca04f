/// <summary>
/// Records purchase merit progress in mCompletedMeritsList by MeritName, and leaves an entry that
/// is already finished untouched. With no item, only HuntTime merits count. Otherwise the item's
/// type must equal PurchaseType. A Weapon merit counts when its Category is None or equals the gun
/// factory's type for the item id, and XRay or IRed merits count any matching item. A first count
/// stores the incoming merit itself with a count of 1. Later counts add one to the stored entry,
/// mark it modified and copy the incoming iconPath. Clothing types and ItemName are not checked
/// here.
/// </summary>
public class GrPurchaseCategoryMeritManager : GrMeritManagerBase
{
    public GrPurchaseCategoryMeritManager () : base ( GrMeritsManager.MeritType.WeaponPurchase ) {}
    
    public override void checkMeritCompletionInfo ( GrMerits merit, GrAnimal animal, GrMeritsManager.MeritType MeritType, InventoryItem item, 
                                                         GrPickUpItem pickUpItem, GrConsumedItem consumedItem, int count )
    {
        GrPurchaseCategoryMerit purchaseMerit = ( GrPurchaseCategoryMerit )merit;
        
        // if we already have this merit and it's complete nothing to do.
        if (mCompletedMeritsList.ContainsKey (purchaseMerit.MeritName) && mCompletedMeritsList[purchaseMerit.MeritName].MeritFinished)
        {
            return;
        }
		
		if ( item == null )
		{
			if (purchaseMerit.PurchaseType == InventoryItem.eType.HuntTime )
			{
            // our local list contains this merit add it.
	            if(mCompletedMeritsList.ContainsKey (purchaseMerit.MeritName))
	            {
	                (( GrPurchaseCategoryMerit )mCompletedMeritsList[purchaseMerit.MeritName]).TotalPurchaseCount += 1;
	                mCompletedMeritsList[purchaseMerit.MeritName].MeritModified = true;
	                mCompletedMeritsList[purchaseMerit.MeritName].iconPath = purchaseMerit.iconPath;
	            }
	            else
	            {
	                purchaseMerit.TotalPurchaseCount = 1;
	                purchaseMerit.MeritModified = true;
	                mCompletedMeritsList.Add (purchaseMerit.MeritName, purchaseMerit);
	            }
			}
			return;
		}

        if( item.type != purchaseMerit.PurchaseType )
        {
            return;
        }
        
        if ( purchaseMerit.PurchaseType == InventoryItem.eType.Weapon )
        {
            
            if ( purchaseMerit.Category == GrGunData.eGunType.None )
            {
                // our local list contains this merit add it.
                if(mCompletedMeritsList.ContainsKey (purchaseMerit.MeritName))
                {
                    (( GrPurchaseCategoryMerit )mCompletedMeritsList[purchaseMerit.MeritName]).TotalPurchaseCount += 1;
                    mCompletedMeritsList[purchaseMerit.MeritName].MeritModified = true;
                    mCompletedMeritsList[purchaseMerit.MeritName].iconPath = purchaseMerit.iconPath;
                }
                else
                {
                    purchaseMerit.TotalPurchaseCount = 1;
                    purchaseMerit.MeritModified = true;
                    mCompletedMeritsList.Add (purchaseMerit.MeritName, purchaseMerit);
                }
            }            
            else
            {
                GrGunData gunData = GrSingleton<GrGunFactory>.instance.getData ( item.id );
                if ( purchaseMerit.Category == gunData.type )
                {
                    // our local list contains this merit add it.
                    if(mCompletedMeritsList.ContainsKey (purchaseMerit.MeritName))
                    {
                        (( GrPurchaseCategoryMerit )mCompletedMeritsList[purchaseMerit.MeritName]).TotalPurchaseCount += 1;
                        mCompletedMeritsList[purchaseMerit.MeritName].MeritModified = true;
                        mCompletedMeritsList[purchaseMerit.MeritName].iconPath = purchaseMerit.iconPath;
                    }
                    else
                    {
                        purchaseMerit.TotalPurchaseCount = 1;
                        purchaseMerit.MeritModified = true;
                        mCompletedMeritsList.Add (purchaseMerit.MeritName, purchaseMerit);
                    }
                }
            }
        }
        
        if ( purchaseMerit.PurchaseType == InventoryItem.eType.XRay || purchaseMerit.PurchaseType == InventoryItem.eType.IRed )
        {
            // our local list contains this merit add it.
            if(mCompletedMeritsList.ContainsKey (purchaseMerit.MeritName))
            {
                (( GrPurchaseCategoryMerit )mCompletedMeritsList[purchaseMerit.MeritName]).TotalPurchaseCount += 1;
                mCompletedMeritsList[purchaseMerit.MeritName].MeritModified = true;
                mCompletedMeritsList[purchaseMerit.MeritName].iconPath = purchaseMerit.iconPath;
            }
            else
            {
                purchaseMerit.TotalPurchaseCount = 1;
                purchaseMerit.MeritModified = true;
                mCompletedMeritsList.Add (purchaseMerit.MeritName, purchaseMerit);
            }            
        }
    }
}
