/*
 * Sets one text field and does nothing when the field is unassigned.
 */
using UnityEngine;
using EZGUI;

public class Section_Info : MonoBehaviour
{
    public SpriteText mainField;

    public void setText(string newString)
    {
        if (mainField != null)
        {
            mainField.text = newString;
            mainField.Text = newString;
        }
    }
}
