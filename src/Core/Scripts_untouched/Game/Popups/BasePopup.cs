/*
 * Defines the popup result value and the base class that owns a popup's GameObject and routes the
 * GUI component's response to a caller's callback. A popup wraps an instantiated prefab and gets
 * its callback through setCallback. On a response, guiCallback calls the callback and then decides
 * whether to destroy itself. manageSelf puts the popup in a static list that keeps it referenced
 * until destroy removes it.
 */
using UnityEngine;
using System.Collections.Generic;

public struct PopupResponse
{
	public PopupResponse(int value)
	{
		response = value;
		buttonParam = string.Empty;
	}

	public PopupResponse(bool value)
	{
		response = value ? 1 : 0;
		buttonParam = string.Empty;
	}

	/// <summary>
	/// Equality compares only response and ignores buttonParam, so Yes and Ok are equal.
	/// </summary>
	public static bool operator ==(PopupResponse a, PopupResponse b)
	{
		return a.response == b.response;
	}

	public static bool operator !=(PopupResponse a, PopupResponse b)
	{
		return a.response != b.response;
	}

	public static implicit operator int(PopupResponse r)
	{
		return r.response;
	}

	public static implicit operator bool(PopupResponse r)
	{
		// Any positive value reads as true, so Unknown (2) converts to true just as Yes does.
		return r.response > 0;
	}

	public static implicit operator PopupResponse(int value)
	{
		return new PopupResponse(value);
	}

	public static implicit operator PopupResponse(bool value)
	{
		return new PopupResponse(value);
	}

	public string buttonParam;

	public int response;

	/// <summary>
	/// Yes and Ok share the value 1, which also matches eResponse.OK and eResponse.Yes.
	/// </summary>
	public static readonly PopupResponse No = 0, Yes = 1, Ok = 1, Unknown = 2;
	public static class eResponse { public const int Cancel = 0, OK = 1, Yes = 1; }
};

public class PopupBase
{
	public delegate void OnResponse(PopupResponse response, string identifer, string extraInfo);

	protected PopupBase(GameObject obj)
	{
		mObject = obj;
		if (mObject != null)
		{
			mDestroyed = false;
			mBaseGUI = mObject.GetComponentInChildren<PopupBase_GUI>();
			if (mBaseGUI != null)
			{
				// Without a PopupBase_GUI child, no responses reach guiCallback.
				mBaseGUI.responseCallback = guiCallback;
			}
		}
	}

	public static void destroyAndNull(ref PopupBase popup)
	{
		if (popup != null)
		{
			popup.destroy();
			popup = null;
		}
	}
	
	public virtual void destroy ()
	{
		if (mObject != null)
		{
			// Unity defers Object.Destroy to the end of the frame, so the object can still exist
			// briefly.
			Object.Destroy(mObject);
		}
		// clear also drops the callback, so a destroyed popup cannot call it again.
		clear();
		if (mManaged)
		{
			sm_managedList.Remove(this);
		}
		mDestroyed = true;
	}

	public void manageSelf()
	{
		sm_managedList.Add(this);
		mManaged = true;
	}
	
	public virtual void setCallback(OnResponse callback, string identifier = "", string extraInfo = "")
	{
		mCallback = callback;
		mCallbackIdentifier = identifier;
		mCallbackExtraInfo = extraInfo;
	}
	
	public virtual void applyOnlineInformations()
	{
	}
	public virtual void update(float deltaTime)
	{
		//dummy
	}
	
	public GameObject gameObject { get { return mObject; } }

	// called from the gui component when the user is done interacting with the popup
	// the default behaviour is to call the callback, or destroy self when there is none
	protected virtual void guiCallback(PopupResponse response)
	{
		// pass control to the callback
		if (mCallback != null)
		{
			// The callback runs first and may destroy this popup, in which case the check below
			// skips a second destroy.
			callCallback(response, mCallbackIdentifier, mCallbackExtraInfo);
		}
		
		// destroy ourself if we haven't been destroyed
		if (!mDestroyed)
		{
			// destroy self if we haven't been provided a callback
			// or if we are managed by the popup manager
			if (mCallback == null || mManaged)
			{
				// An unmanaged popup that has a callback stays alive here, so its owner has to
				// destroy it.
				destroy();
			}
		}
	}

	/// <summary>
	/// Subclasses may override this to change how the stored callback is invoked. It expects
	/// mCallback to be set.
	/// </summary>
	protected virtual void callCallback(PopupResponse response, string param, string extraInfo)
	{
		mCallback(response, param, extraInfo);
	}
	
	protected virtual void clear()
	{
		mObject = null;
		mBaseGUI = null;
		mCallback = null;
		mCallbackIdentifier = string.Empty;
		mCallbackExtraInfo = string.Empty;
	}

	protected static GameObject instantiate(string prefabPath)
	{
		if (!string.IsNullOrEmpty(prefabPath))
		{
			// Resources.Load finds assets only under a Resources folder, by a path without
			// extension.
			Object prefab = Resources.Load(prefabPath);
			if (prefab != null)
			{
				return Object.Instantiate(prefab) as GameObject;
			}
			else
			{
				Debug.LogWarning("PopupBase.instantiate failed to load resource: " + prefabPath);
			}
			// Both failure paths log a warning and return null, so callers check the result.
			return null;
		}
		else
		{
			Debug.LogWarning("PopupBase.instantiate failed: null or empty path");
		}
		return null;
	}

	protected bool mDestroyed = false; // true once we have destroyed ourself

/// <summary>
/// Static, so managed popups stay referenced until their destroy removes them.
/// </summary>
private static List<PopupBase> sm_managedList = new List<PopupBase>();
	
	private GameObject mObject;
	private PopupBase_GUI mBaseGUI;
	private OnResponse mCallback;
	private string mCallbackIdentifier;
	private string mCallbackExtraInfo;
	private bool mManaged = false;
};
