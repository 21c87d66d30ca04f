/*
 * Wave-complete popup that adds a label, a points text and one extra button to the base yes/no
 * popup.
 */
using UnityEngine;
using EZGUI;

public class Popup_WaveComplete : Popup_GUI
{
    public SpriteText labelText;
    public SpriteText pointText;
    public UIButton gameCenterButton;
}
