/*
 * Backs one help-list entry: sets its index label and loads a texture from Resources, resizing the
 * sprite on the same GameObject to the texture's pixel size. The SimpleSprite must be on this
 * object, and the path must load a Texture2D. Otherwise, reading texture2D.width throws.
 */
using UnityEngine;

public class HelpItem_info : MonoBehaviour
{
    public SpriteText id;

    public GameObject helpItemHandle;

    public void setTextForId(string text)
    {
        if (this.id != null)
        {
            this.id.Text = text;
        }
    }

    public void setSpriteImage(string path)
    {
        SimpleSprite component = base.gameObject.GetComponent<SimpleSprite>();
        Texture2D texture2D = Resources.Load(path, typeof(Texture2D)) as Texture2D;
        component.SetTexture(texture2D);
        component.SetPixelDimensions(texture2D.width, texture2D.height);
        component.width = texture2D.width;
        component.height = texture2D.height;
    }
}
