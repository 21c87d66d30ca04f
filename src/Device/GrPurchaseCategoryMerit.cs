/*
 * Counts purchases toward a target for one inventory item type, optionally narrowed by gun
 * category or by item name. updateMerit adds one when a bought item's type equals PurchaseType and
 * its filter passes. It then marks the merit finished once TotalPurchaseCount reaches
 * TargetPurchaseCount. The count is saved under target_Purchase_completed and read back from the
 * same tag by loadFromPlayerProfile. postPercentageOfAchievement reports progress to the
 * achievements singleton, and getMeritCompletionDetail resets a final merit to zero once it
 * finishes it.
 */
using System;
using UnityEngine;
using System.Xml;

public class GrPurchaseCategoryMerit : GrMerits
{
    private int mTargetPurchaseCount;
    private int mCurrentPurchaseCount;
    
    /// <summary>
    /// The inventory type a purchased item must have to count.
    /// </summary>
    private InventoryItem.eType mPurchaseType;
    
    /// <summary>
    /// Gun category filter. None lets any weapon count, and clothing purchases count only while it
    /// is None.
    /// </summary>
    private GrGunData.eGunType mCategory;
    
    /// <summary>
    /// Clothing filter compared with an item's fullId. Empty, or "any" in any letter case, accepts
    /// every item of the type.
    /// </summary>
    private string mItemName;
    
    public GrPurchaseCategoryMerit() : base()
    {
        mCurrentPurchaseCount = 0;
        mItemName = string.Empty;
    }
    
    public GrPurchaseCategoryMerit ( bool finalMerit ): base ( finalMerit )
    {
        mCurrentPurchaseCount = 0;
        mMeritType = GrMeritsManager.MeritType.WeaponPurchase;
        mItemName = string.Empty;
    }
    
    public override void loadFromPlayerProfile ( XmlNode node )
    {
        base.loadFromPlayerProfile ( node );
        
        int purchaseCount;
        // A missing target_Purchase_completed child throws, since the indexer yields null. Text
        // that fails to parse loads as 0.
        int.TryParse ( node ["target_Purchase_completed"].InnerXml, out purchaseCount );
        TotalPurchaseCount = purchaseCount;
    }
    
    public override void updateMerit ( GrAnimal animal, int count, InventoryItem item, GrPickUpItem pickUpItem, GrConsumedItem consumedItem )
    {
        // With no item nothing is counted, but the completion check below still runs, so a target
        // of 0 finishes on any call.
        if( item != null )
        {
            if( item.type == PurchaseType )
            {
                if ( PurchaseType == InventoryItem.eType.Weapon )
                {                    
                    if (Category == GrGunData.eGunType.None)
                    {
                        TotalPurchaseCount += 1;
                    }
                    else
                    {
                        // The category is looked up from the gun factory by item id, so a bought
                        // weapon's id must have gun data whenever a category is set.
                        GrGunData gunData = GrSingleton<GrGunFactory>.instance.getData ( item.id );
                        if (Category == gunData.type)
                        {
                            TotalPurchaseCount += 1;
                        }
                    }
                    
                }
                
                // Weapon is not among these slot types, so at most one of the two branches can add
                // per call. Matching types outside both lists, such as XRay, add nothing here.
                if(PurchaseType == InventoryItem.eType.Shirt ||
                   PurchaseType == InventoryItem.eType.Legs ||
                   PurchaseType == InventoryItem.eType.Vest ||
                   PurchaseType == InventoryItem.eType.Hands ||
                   PurchaseType == InventoryItem.eType.Hat ||
                   PurchaseType == InventoryItem.eType.Face ||
                   PurchaseType == InventoryItem.eType.Feet ||
                   PurchaseType == InventoryItem.eType.Glasses)
                {
                    
                    if (Category == GrGunData.eGunType.None)
                    {
                        // Example: an ItemName of "ANY" lowers to "any" and counts every purchase
                        // for the slot, while an ItemName set to a fullId counts only that item.
                        if(item.fullId == mItemName || mItemName.ToLower () == "any" || mItemName ==  string.Empty)
                        {
                            TotalPurchaseCount += 1;
                        }
                    }                                        
                }                
            }
        }        
        
        // This check runs after every call, not only after an increment.
        if( TotalPurchaseCount >= TargetPurchaseCount )
        {                   
            if(!MeritFinished)
            {
                MeritFinished = true;                
            }
        }
    }
    
    public override void getMeritCompletionDetail ( int count )
    {
        mStatusOutput = string.Empty;
        if( TotalPurchaseCount >= TargetPurchaseCount )
        {
            if(!MeritFinished)
            {                               
                base.getMeritCompletionDetail( count );
                
                if (FinalMerit && MeritFinished)
                {
                    resetPurchaseCategoryCountMerit();    
                }                
            }
        }
    }
    
    public override void postPercentageOfAchievement ( bool forceUpdate )
    {
        // Because && binds tighter than ||, forceUpdate alone is enough to post. Otherwise the
        // count must not exceed the target, and the merit must be unfinished and modified.
        // Example: 3 of 4 purchases posts 75.
        if (forceUpdate || TotalPurchaseCount <= TargetPurchaseCount && !MeritFinished && MeritModified)
        {
            PercentageOfCompletion = (((float)TotalPurchaseCount)/(float)TargetPurchaseCount) * 100.0f;
            GrSingleton<Achievements>.instance.earn (AchievementType, PercentageOfCompletion);
            GrDebug.log ("In purchase category manager");
        }
    }
    
    public override string saveMerit ()
    {
        string meritData = string.Empty;     
        
        meritData += "\n\t<merit>";
        meritData += "\n\t\t<type>";
        meritData += MeritType.ToString();
        meritData += "</type>";
        meritData += "\n\t\t<name>";
        meritData += MeritName;
        meritData += "</name>";
        meritData += "\n\t\t<target_Purchase_completed>";
        meritData += TotalPurchaseCount;
        meritData += "</target_Purchase_completed>";
        meritData += "\n\t\t<achieved>";
        meritData += MeritFinished;
        meritData += "</achieved>";
        meritData += "\n\t</merit>";

        return meritData;
    }
    
    public int TargetPurchaseCount
    {
        get 
        {
            return mTargetPurchaseCount;
        }
        set
        {
            mTargetPurchaseCount = value;
        }
    }
    
    public int TotalPurchaseCount
    {
        get 
        {
            return mCurrentPurchaseCount;
        }
        set
        {
            mCurrentPurchaseCount = value;
        }
    }
    
    public InventoryItem.eType PurchaseType
    {
        get 
        {
            return mPurchaseType;
        }
        set
        {
            mPurchaseType = value;
        }
    }
    
    public GrGunData.eGunType Category
    {
        get 
        {
            return mCategory;
        }
        set
        {
            mCategory = value;
        }
    }
    
    public string ItemName
    {
        get 
        {
            return mItemName;
        }
        set
        {
            mItemName = value;
        }
    }
    
    public void resetPurchaseCategoryCountMerit()
    {
        // Target, type, category and item name are kept; only the count and the base completed and
        // modified fields are cleared.
        mCurrentPurchaseCount = 0;
        mMeritCompleted = false;
        mMeritModified = false;
    }    
    
    public override string getInfoProgress() 
    {
        return buildProgressString (mCurrentPurchaseCount, mTargetPurchaseCount);
    }
}
