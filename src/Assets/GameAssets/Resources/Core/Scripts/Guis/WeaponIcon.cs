using UnityEngine;

// The weapon swap button's icon, set by the gun's hud icon: one of its named states, else a texture resource path.
public class WeaponIcon : MonoBehaviour
{
    public string[] states;
    public Texture[] icons;
    public Renderer icon;

    public void setState(string state)
    {
        if (icon == null || string.IsNullOrEmpty(state))
        {
            return;
        }
        int index = (states != null) ? System.Array.IndexOf(states, state) : -1;
        Texture texture = (index >= 0 && icons != null && index < icons.Length) ? icons[index] : Resources.Load(state) as Texture;
        if (texture != null)
        {
            icon.material.mainTexture = texture;
        }
    }
}
