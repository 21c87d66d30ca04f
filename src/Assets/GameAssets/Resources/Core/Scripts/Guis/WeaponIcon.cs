using UnityEngine;

// The weapon swap button's icon: one texture per gun hud icon name.
public class WeaponIcon : MonoBehaviour
{
    public string[] states;
    public Texture[] icons;
    public Renderer icon;

    public void setState(string state)
    {
        if (states == null || icons == null || icon == null)
        {
            return;
        }
        int index = System.Array.IndexOf(states, state);
        if (index >= 0 && index < icons.Length)
        {
            icon.material.mainTexture = icons[index];
        }
    }
}
