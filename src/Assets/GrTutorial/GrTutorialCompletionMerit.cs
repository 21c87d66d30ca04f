using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Merit for tutorial completion
/// </summary>
public class GrTutorialCompletionMerit : GrMerits
{
    /// <summary>
    /// Per session, so getMeritCompletionDetail builds its detail only once. saveMerit does not
    /// write it.
    /// </summary>
    private bool mAchievementAdded;


    public GrTutorialCompletionMerit()
    {
        MeritType = GrMeritsManager.MeritType.Tutorial;
    }


    /// <param name="finalMerit"></param>
    public GrTutorialCompletionMerit(bool finalMerit)
        : base(finalMerit)
    {
        MeritType = GrMeritsManager.MeritType.Tutorial;
    }


    /// <summary>
    /// Loads merit data from node.
    /// </summary>
    /// <param name="node">Node.</param>
    public override void loadFromPlayerProfile(XmlNode node)
    {
        base.loadFromPlayerProfile(node);
    }

    /// <summary>
    /// Updates the Merit on completion
    /// </summary>
    public void updateTutorialCompletion()
    {
        MeritFinished = true;
    }

    /// <summary>
    /// Reset merit.
    /// </summary>
    public void resetTutorialCompletionMerit()
    {        
        CurrentMerit = false;
    }

    public override string saveMerit()
    {
        // Writes only type, name and achieved; the bool prints as True or False. Values are
        // concatenated unescaped, so MeritName must hold no XML markup characters.
        string s = string.Empty;

        s += "\n\t<merit>";
        s += "\n\t\t<type>";
        s += MeritType.ToString();
        s += "</type>";
        s += "\n\t\t<name>";
        s += MeritName;
        s += "</name>";
        s += "\n\t\t<achieved>";
        s += MeritFinished;
        s += "</achieved>";
        s += "\n\t</merit>";

        return s;
    }

    /// <summary>
    /// Gets the merit completion detail.
    /// </summary>
    /// <returns>The merit completion detail.</returns>
    /// <param name="count">Count.</param>
    public override void getMeritCompletionDetail(int count)
    {
        // The status is cleared every call. The base detail is built only on the first call after
        // the merit is finished.
        mStatusOutput = string.Empty;
        if (!AchievementAdded && MeritFinished == true)
        {           
            base.getMeritCompletionDetail(count);
            if (MeritFinished == true)
            {
                AchievementAdded = true;
            }
        }
    }

    public override void postPercentageOfAchievement(bool forceUpdate)
    {
        // do not update every merit
        if (forceUpdate || MeritFinished == true)
        {
            // 100% only when complete, otherwise 0%
            PercentageOfCompletion = MeritFinished == true ? 100.0f : 0.0f;

            // Posts 100% on completion. A 0% post happens only when forced.
            GrSingleton<Achievements>.instance.earn(AchievementType, PercentageOfCompletion);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is achievement added for this merit in this session.
    /// </summary>
    /// <value><c>true</c> if this instance is achievement added for this merit in this session; otherwise, <c>false</c>.</value>
    public bool AchievementAdded
    {
        get { return mAchievementAdded; }
        set { mAchievementAdded = value; }
    }
}
