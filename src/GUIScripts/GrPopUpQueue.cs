/*
 * Shows queued popups one at a time, in the order they were added. update looks only at the head
 * of the queue: it activates the head's game object if that object is inactive, and removes the
 * head when the popup or its game object is null. A shown popup stays at the head until
 * destoryPopUp removes and destroys it, which lets the next popup appear on a later update.
 * destoryPopUp leaves a popup that is not in the queue alone.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GrPopUpQueue : GrSingleton<GrPopUpQueue> {
    
    private List<PopupBase> mPopUpQueue;
    
    public GrPopUpQueue ( ) 
    { 
        mPopUpQueue = new List<PopupBase>(); 
    } 
    
    public void addPopUpToQueue ( PopupBase popUp )
    {
        mPopUpQueue.Add ( popUp );
    }

    public void update ()
    {
        if (mPopUpQueue.Count > 0)
        {
            PopupBase popUpToDisplay = mPopUpQueue [0];
            if ( popUpToDisplay != null && popUpToDisplay.gameObject != null )
            {
                if ( !popUpToDisplay.gameObject.active )
                {
                    popUpToDisplay.gameObject.SetActiveRecursively ( true );
                }
            }
            else
            {
                mPopUpQueue.Remove ( popUpToDisplay );
            }
        }
    }
    
    public void destoryPopUp ( PopupBase popUp )
    {
        if(mPopUpQueue.Contains ( popUp ))
        {
            mPopUpQueue.Remove ( popUp );
            popUp.destroy ();
            popUp = null;
        }
    }

}
