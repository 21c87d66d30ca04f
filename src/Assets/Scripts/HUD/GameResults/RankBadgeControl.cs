/*
 * Property setters write the category and rank texts and switch on only the badge or decoration
 * object at the given index, so an index out of range turns them all off; while waiting for data
 * online, Update animates the rank text as dots instead.
 */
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

    private float mWaitTime;

    public string Catagory
    {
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
        set
        {
            waitingForData = false;
            // Setting any rank ends the wait, but a rank of zero or less leaves the text as it
            // was. With maxRank 9999, a rank of 12000 shows as "9999+".
            if (rankText != null && value > 0)
            {
                rankText.Text = (restrictRank && value > maxRank) ? maxRank + "+" : value.ToString();
            }
        }
    }

    public int Badge
    {
        set { show(badges, value); }
    }

    public int Decoration
    {
        set { show(decorations, value); }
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
        // The text shows zero to three dots, adding one every half second: at 1.6 s, (int)3.2 % 4
        // gives 3 dots.
        rankText.Text = new string('.', (int)(mWaitTime * 2.0f) % 4);
    }
}
