using UnityEngine;

/// <summary>
/// Panel for one pack entry, with an optional per-frame state hook.
/// </summary>
public class Store_PackPanel : MonoBehaviour
{
	public SpriteText nameText = null;
	public SpriteText buttonTextField = null;
	public SpriteText discountText = null;
	public UIButton popupButton = null;
	
	//delegate void for doing updates to the state of the pack.
	public delegate void UpdateState();
	public UpdateState updateState = null;
	
	public void ClearState()
	{
		updateState = null;
	}
	
	void Update()
	{
		// The hook runs every frame until ClearState removes it.
		if(updateState != null)
		{
			updateState();
		}
	}
}
