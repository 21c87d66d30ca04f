using UnityEngine;

// Helpers shared by the store screens, the HUD store and the popups.
public static class GuiStoreUtils
{
	public static void addMessage(string text)
	{
		GrSingleton<GrConsole>.instance.addMessage(GrConsole.eType.Message, "Store: " + text);
	}

	// Adds a section header row, titled, to the store list.
	public static void addSectionToStore(Store_MainGUIO feio, ListItemPoolManager poolManager, string title)
	{
		UIStoreListItemContainer container = poolManager.addToList(feio.list, feio.listSection.name);
		Section_Info section = (container != null) ? container.GetComponent<Section_Info>() : null;
		if (section != null)
		{
			section.setText(title);
		}
	}

	// True for top level items, and for upgrades whose parent item the player owns.
	public static bool storeItemParentIsOwned(StoreItem item)
	{
		if (item.parent == null)
		{
			return true;
		}
		return Main.instance.playerProfile.inventoryManager.getItem(item.parent.purchaseId) != null;
	}

	// The zoom a scope store item gives.
	public static float getScopeZoom(StoreItem scope)
	{
		GrGunScope data = (scope != null) ? GrSingleton<GrGunFactory>.instance.getScopeData(scope.fullId) : null;
		return (data != null) ? data.displayZoom : 0.0f;
	}

	public static void purchaseIAP(BankItem bankItem, GrIap.BuyCallback callback)
	{
		if (bankItem != null)
		{
			purchaseIAP(bankItem.id, callback);
		}
	}

	// Asks the billing service for a product; false when billing isn't available.
	public static bool purchaseIAP(string iapId, GrIap.BuyCallback callback)
	{
		return GrSingleton<GrIap>.instance.buyProduct(iapId, callback);
	}

	// Credits a bank item bought by in-app purchase.
	public static void onBuyIapResult(BankItem bankItem, GrIap.ePurchaseState state)
	{
		if (bankItem != null)
		{
			GrSingleton<GrIap>.instance.onBuyIapResult(bankItem.id, state);
		}
	}

	// Points the gui elements under obj at the camera given, else at the camera that renders obj's layer.
	public static void fixRenderCamera(GameObject obj, Camera camera = null)
	{
		if (obj == null)
		{
			return;
		}
		if (camera == null)
		{
			foreach (Camera cam in Camera.allCameras)
			{
				if ((cam.cullingMask & (1 << obj.layer)) != 0)
				{
					camera = cam;
					break;
				}
			}
		}
		foreach (MonoBehaviour component in obj.GetComponentsInChildren<MonoBehaviour>())
		{
			IUseCamera user = component as IUseCamera;
			if (user != null)
			{
				user.RenderCamera = camera;
			}
		}
	}

	// Shows the texture at texturePath on obj (its sprite, else its renderer); returns the texture, null if none.
	public static Texture setTextureOnGameObject(string texturePath, GameObject obj)
	{
		Texture texture = string.IsNullOrEmpty(texturePath) ? null : GrSingleton<GrResourceManager>.instance.getResource(texturePath) as Texture;
		if (texture == null || obj == null)
		{
			return texture;
		}
		SimpleSprite sprite = obj.GetComponent<SimpleSprite>();
		if (sprite != null)
		{
			sprite.SetTexture(texture);
		}
		else if (obj.renderer != null)
		{
			obj.renderer.material.mainTexture = texture;
		}
		return texture;
	}

	// As setTextureOnGameObject, the sprite sized to the texture scaled down to fit maxDimensions.
	public static Texture setTextureOnGameObjectAutoResize(string texturePath, GameObject obj, Vector2 maxDimensions)
	{
		Texture texture = setTextureOnGameObject(texturePath, obj);
		SimpleSprite sprite = (texture != null) ? obj.GetComponent<SimpleSprite>() : null;
		if (sprite != null && texture.width > 0 && texture.height > 0)
		{
			float scale = Mathf.Min(1.0f, Mathf.Min(maxDimensions.x / texture.width, maxDimensions.y / texture.height));
			sprite.SetPixelDimensions(texture.width, texture.height);
			sprite.SetSize(texture.width * scale, texture.height * scale);
		}
		return texture;
	}

	public static void clearTextureOnGameObject(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		SimpleSprite sprite = obj.GetComponent<SimpleSprite>();
		if (sprite != null)
		{
			sprite.SetTexture(null);
		}
		else if (obj.renderer != null)
		{
			obj.renderer.material.mainTexture = null;
		}
	}
}
