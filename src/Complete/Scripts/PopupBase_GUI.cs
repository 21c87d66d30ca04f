/*
 * Base class for popups. A subclass stores its result in mResponse and calls animateOut. That
 * plays a Popup_Out clip when one exists and hands the result to responseCallback after the clip's
 * length, or immediately when there is no clip.
 */
using UnityEngine;

public class PopupBase_GUI : MonoBehaviour
{
	public delegate void OnResponse(PopupResponse response);

	public PopupBase_GUI.OnResponse responseCallback;

	protected PopupResponse mResponse;

	public virtual void animateOut()
	{
		Animation animation = base.animation;
		AnimationClip clip = animation.GetClip("Popup_Out");
		if (clip != null)
		{
			animation.Play(clip.name);
			// Invoke looks the method up by name, so sendResponse must keep this name.
			base.Invoke("sendResponse", clip.length);
		}
		else
		{
			this.sendResponse();
		}
	}

	protected virtual void playAnimation(string animationName)
	{
		Animation animation = base.animation;
		if (animation != null && !string.IsNullOrEmpty(animationName))
		{
			animation.Play(animationName);
		}
	}

	protected void sendResponse()
	{
		if (this.responseCallback != null)
		{
			this.responseCallback(this.mResponse);
		}
	}
}
