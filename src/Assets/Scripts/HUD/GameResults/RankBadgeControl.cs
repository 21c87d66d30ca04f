using UnityEngine;

// A leaderboard rank badge: category, rank and how fancy the badge and its decoration are.
public class RankBadgeControl : MonoBehaviour
{
    public SpriteText rankText;
    public SpriteText catagoryText;
    public GameObject[] badges;
    public GameObject[] decorations;
    public bool online = true;
    public bool restrictRank = true;    // ranks past maxRank show as "maxRank+"
    public int maxRank = 9999;
    public bool waitingForData;

    private int mRank;
    private int mBadge;
    private int mDecoration;
    private float mWaitTime;

    public string Catagory
    {
        get { return catagoryText != null ? catagoryText.Text : string.Empty; }
        set
        {
            if (catagoryText != null)
            {
                catagoryText.Text = value;
            }
        }
    }

    public int Rank
    {
        get { return mRank; }
        set
        {
            mRank = value;
            waitingForData = false;
            if (rankText != null && mRank > 0)
            {
                rankText.Text = (restrictRank && mRank > maxRank) ? maxRank + "+" : mRank.ToString();
            }
        }
    }

    public int Badge
    {
        get { return mBadge; }
        set { mBadge = value; show(badges, value); }
    }

    public int Decoration
    {
        get { return mDecoration; }
        set { mDecoration = value; show(decorations, value); }
    }

    private void show(GameObject[] objects, int index)
    {
        if (objects == null)
        {
            return;
        }
        for (int i = 0; i < objects.Length; i++)
        {
            if (objects[i] != null)
            {
                objects[i].SetActiveRecursively(i == index);
            }
        }
    }

    private void Update()
    {
        if (!waitingForData || !online || rankText == null)
        {
            return;
        }
        mWaitTime += Time.deltaTime;
        rankText.Text = new string('.', (int)(mWaitTime * 2.0f) % 4);
    }
}
