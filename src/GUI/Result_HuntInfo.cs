/*
 * Holds the text fields of a hunt result panel and fills them in by section. The stat, kills,
 * experience and cash setters each set a description column and a data column, and setTitles sets
 * the four section headings.
 */
using UnityEngine;
using EZGUI;
using Scoring;

public class Result_HuntInfo : MonoBehaviour {
 
	public SpriteText titleMaster;
	public SpriteText titleStat;
	public SpriteText titleExp;
	public SpriteText titleKills;
	public SpriteText titleCash;
		
	public SpriteText descStat;
	public SpriteText descKills;
	public SpriteText descExp;
	public SpriteText descCash;
	public SpriteText dataStat;
	public SpriteText dataKills;
	public SpriteText dataExp;
	public SpriteText dataCash;
		
	public SpriteText actionText;
    public UIButton nextButton;

    /// <summary>
    /// Kill trophy anchors and counts are exposed here but are not written by any of the setters
    /// below.
    /// </summary>
    public Transform[] killTrophy;
    public SpriteText[] killCount;
    
    #region Public setters
 	/// <summary>
 	/// Each field receives both its lowercase text member and its Text property, which is the
 	/// pattern used by every setter in this class.
 	/// </summary>
 	public void setTitles( string stat, string exp, string kills, string cash)
    {
        titleStat.text = stat;
        titleStat.Text = stat;
		
        titleExp.text = exp;
        titleExp.Text = exp;
		
        titleKills.text = kills;
        titleKills.Text = kills;
		
		titleCash.text = cash;
		titleCash.Text = cash;
    }
	
    public void setStat(string names, string data)
    {
		descStat.text = names;
        descStat.Text = names;
		
        dataStat.text = data;
        dataStat.Text = data;
    }
	
    public void	setKills(string names, string data)
    {
		descKills.text = names;
        descKills.Text = names;
		
        dataKills.text = data;
        dataKills.Text = data;
    }
	
    public void setExp(string names, string data)
    {
		descExp.text = names;
        descExp.Text = names;
		
        dataExp.text = data;
        dataExp.Text = data;
    }
	
    public void setCash(string names, string data)
    {
		descCash.text = names;
        descCash.Text = names;
		
        dataCash.text = data;
        dataCash.Text = data;
    }
	
    public void setTitleText(string newString)
    {
        titleMaster.text = newString;
        titleMaster.Text = newString;
    }
	
	//*** No action text in hunt
    public void setActionText(string newString)
    {
    }
    #endregion
}
