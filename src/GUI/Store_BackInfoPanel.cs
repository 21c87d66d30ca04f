/*
 * Base store info panel holding only a description field; the gun panel extends it.
 */
using UnityEngine;
using EZGUI;
using Scoring;

public class Store_BackInfoPanel : MonoBehaviour {
    

    public SpriteText				descField;
 
	public Store_BackInfoPanel() {}
}
