/// <summary>
/// Shows a running combo multiplier on the scene object named "ComboSystem". increaseComboScore
/// adds to the total, shows it as "X" followed by the total and reveals the panel, while
/// setComboBreak only raises a flag. The next update call acts on that flag, zeroing the score and
/// hiding the panel. The constructor finds the objects by name and starts with the panel hidden.
/// </summary>
public class GrComboHUD
{
    UnityEngine.GameObject mComboSystem;
    SpriteText mComboValue;
    SpriteText mComboTag;
    bool mComboBreak;
    int mComboScore;

    public GrComboHUD()
    {
        mComboSystem = UnityEngine.GameObject.Find("ComboSystem");
        UnityEngine.GameObject lComboValue = GrUnity.findChild(mComboSystem, "ComboValue");
        mComboValue = lComboValue.GetComponent<SpriteText>();
        UnityEngine.GameObject lComboTag = GrUnity.findChild(mComboSystem, "ComboTag");
        mComboTag = lComboTag.GetComponent<SpriteText>();
        setVisibilityOfScoreCard(false);
    }

    public void setVisibilityOfScoreCard(bool visible)
    {
        mComboSystem.active = visible;
        mComboValue.Hide(!visible);
        mComboTag.Hide(!visible);
    }

    public void increaseComboScore(int score)
    {
        mComboScore += score;
        mComboValue.Text = "X" + mComboScore.ToString();
        setVisibilityOfScoreCard(true);
    }

    public void update(float deltaTime)
    {
        if (mComboBreak == true)
        {
            mComboScore = 0;
            mComboValue.Text = "X" + mComboScore.ToString();
            mComboBreak = false;
            setVisibilityOfScoreCard(false);
        }
    }

    public void setComboBreak()
    {
        mComboBreak = true;
    }

    public int ComboValue
    {
        get { return mComboScore; }
    }
}
