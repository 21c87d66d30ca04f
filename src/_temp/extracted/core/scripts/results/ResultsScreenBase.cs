/*
 * Base for one screen in the results sequence: subclasses override shouldOpen, open, update and
 * destroy, and must call onDismissed when they finish so that the owner's callback can move on.
 */
using UnityEngine;

public class ResultsScreenBase
{
    #region Callbacks
    public delegate void OnDismissed(ResultsScreenBase screen);

    public delegate void OnOpened(ResultsScreenBase screen);

    public OnDismissed onDismissedCallback = null;
    public OnOpened onOpenedCallback = null;
    #endregion
    public ResultsScreenBase()
    {
    }

    public virtual GameObject getObject()
    {
        return null;
    }

    public virtual void destroy()
    {
    }

    public virtual bool shouldOpen()
    {
        return true;
    }

    public virtual void initPreHunt()
    {
    }

    public virtual bool open()
    {
        if (onOpenedCallback != null)
        {
            onOpenedCallback(this);
        }
        return true;
    }

    public virtual void onDismissed()
    {
        if (onDismissedCallback != null)
        {
            onDismissedCallback(this);
        }
    }

    public virtual void update()
    {
    }

    /// <summary>
    /// An adapter with the button handler signature, so a button can dismiss the screen directly.
    /// </summary>
    protected void onDismissedDefault(UIButton button, string param)
    {
        onDismissed();
    }
}
