using UnityEngine;

public class UpdateShiftingList : MonoBehaviour 
{
    public UIScrollList list = null;
    public int count = 0;
    public int nextUniqueID = 0;
    public int activeItem = 0;
    private IUIListObject scrollTarget = null;
    private float x = 0f;
	
    void Update()
    {
        // Keep this list tight so you can't scroll forever and generally keep
        // the scrolling clean no matter what.
        if (count > 0)
        {
            list.RepositionItems();
        }
    }
	
	/// <summary>
	/// Schedules several DelayedScroll calls at growing delays, each 1.25 times the last. With
	/// count &gt; 1 they fire at 0.1, 0.125, 0.156, 0.195 and 0.244 s; otherwise once at 0.25 s.
	/// </summary>
	public void ScrollToOpen(IUIListObject scrollTo)
	{
        scrollTarget = scrollTo;
        // percentage of those to go backwards.
        x = 0.25f;
        if (count > 1)
        {
            x = 0.1f;
        }
        while (x < 0.3f)
        {
            Invoke( "DelayedScroll", x );
            x += x / 4f;
        }
	}
	
	// Delayed and resized Scrolling to compensate for missing button press animations and general
	private void DelayedScroll()
	{ 
		if (list != null && scrollTarget != null)
		{	
			// x already holds its value from after the loop (0.305 or 0.3125), so each scroll
			// lasts about 0.69 s.
			list.ScrollToItem(scrollTarget, 1f - x);
		}
	}
}
