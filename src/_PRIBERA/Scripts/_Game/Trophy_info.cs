/*
 * Holds the text fields and model anchor for one trophy row; each setter skips a missing field,
 * and setTrophyObject reparents only when both objects exist.
 */
using UnityEngine;

public class Trophy_info : MonoBehaviour
{
	public SpriteText dateField = null;
	
	public SpriteText title = null;
	
	public SpriteText percentage = null;

	public GameObject trophyHandle = null;
	
	public void setTextForDate(string text)
	{
		if(dateField != null)
		{
			dateField.Text = text;
		}
	}
	
	public void setTextForTitle(string text)
	{
		if(title != null)
		{
			title.Text = text;
		}
	}
	
	public void setTextForPercentage(string text)
	{
		if (percentage != null)
		{
			percentage.Text = text;
		}
	}
	
	public void setTrophyObject(GameObject trophy)
	{
		if (trophyHandle != null && trophy != null)
		{
			trophy.transform.parent = trophyHandle.transform;
		}
	}
}
