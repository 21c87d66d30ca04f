using UnityEngine;

public static class GrEzGui
{
	/// <summary>
	/// Loads the texture from Resources and applies it to this object's sprite and mesh. If it
	/// can't be loaded, it logs an error, returns false and leaves the object unchanged.
	/// </summary>
	public static bool setImage(GameObject gameObject, string path)
	{
		Texture2D t = Resources.Load(path, typeof(Texture2D)) as Texture2D;
		if (t == null)
		{
			GrConsole console = GrConsole.instance;
			console.addMessage(GrConsole.eType.Error, string.Format("Can't load texture '{0}'.", path));
			return false;
		}

		int textureWidth	= t.width;
		int textureHeight	= t.height;
		
		// Can't use setSize here, because setPixelDimensions only sets the game object if the pixel dimensions
		// are different to the existing pixel dimensions, and this is often the case because the EzGui project
		// artist forgets this!
		Sprite sprite = gameObject.GetComponent<Sprite>();
		sprite.SetSize(textureWidth, textureHeight);
		sprite.SetPixelDimensions(new Vector2(textureWidth, textureHeight));

		// Actually load the texture.
		MeshRenderer mr = gameObject.GetComponent<MeshRenderer>();
		// Reading MeshRenderer.material gives this renderer its own material instance, so other
		// objects that share the material keep their texture.
		mr.material.mainTexture = t;

		return true;
	}

	//-------------------------------------------------------------------------

	public static void setLocalizedText(GameObject gameObject, string localizedKey)
	{
		setLocalizedText(gameObject.GetComponent<SpriteText>(), localizedKey);
	}

	//-------------------------------------------------------------------------

	public static void setLocalizedText(SpriteText spriteText, string localizedKey)
	{
		// The key is assigned before registering and refreshing, so the refresh reads the new key.
		spriteText.localizationKey = localizedKey;
        spriteText.registerLocalized();
		spriteText.onLocalized();
	}

	//-------------------------------------------------------------------------

	public static void setText(GameObject gameObject, string text)
	{
		// The object must have a SpriteText. If it has none, GetComponent returns null and the
		// assignment throws.
		SpriteText spriteText = gameObject.GetComponent<SpriteText>();
		spriteText.Text	= text;
	}

	//-------------------------------------------------------------------------

	public static void setCallback(GameObject gameObject, UIButton.Delegate del, string delParam)
	{
		UIButton b = gameObject.GetComponent<UIButton>();
		
		// Unlike the other setters here, this one does nothing when the object has no UIButton.
		if (b != null)
		{
		    b.setDelegate(del, delParam);
		}
	}
}
