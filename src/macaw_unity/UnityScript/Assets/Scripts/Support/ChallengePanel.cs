/*
 * Fills a fixed number of challenge rows (numChallenges, 3 by default) with description, progress
 * text and completion marks. autoSetup pulls these values from a list of merits, and setChallenge
 * and setChallengeComplete write single rows. Rows beyond the end of the list get empty text.
 * setTrophy attaches a trophy object to this panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChallengePanel : MonoBehaviour
{
    /// <summary>
    /// Static, so changing it affects every panel. autoSetup fills exactly this many rows.
    /// </summary>
    public static int numChallenges = 3;

    public Transform trophyHandle;

    public SpriteText[] challengeDesc;

    public SpriteText[] challengeStatus;

    public SimpleSprite[] checkMarks;

    public Event_ChallengeComplete[] sheen;

    public void autoSetup(List<GrMerits> meritList)
    {
        for (int i = 0; i < numChallenges; i++)
        {
            if (i >= meritList.Count)
            {
                // Only the text is blanked here. The sheen and check-mark state of rows without a
                // merit are left as they were.
                this.setChallenge(i, string.Empty, string.Empty);
            }
            else
            {
                GrMerits grMerits = meritList[i];
                this.setChallenge(i, grMerits.getInfo(), grMerits.getInfoProgress());
                this.setChallengeComplete(i, grMerits.MeritFinished);
            }
        }
    }

    public void setChallenge(int id, string desc, string status)
    {
        // Indices past an array's end are ignored, so arrays shorter than numChallenges just drop
        // those rows.
        if (id < this.challengeDesc.Length)
        {
            this.challengeDesc[id].Text = desc;
        }

        if (id < this.challengeStatus.Length)
        {
            this.challengeStatus[id].Text = status;
        }
    }

    public void setChallengeComplete(int id, bool state)
    {
        if (id < this.sheen.Length && this.sheen[id] != null)
        {
            this.sheen[id].setChallengeComplete(state);
        }
        if (id < this.checkMarks.Length && this.checkMarks[id] != null)
        {
            this.checkMarks[id].renderer.enabled = state;
        }
    }

    public void setTrophy(GameObject trophy)
    {
        if (trophy != null)
        {
            // Gives the trophy's whole hierarchy the panel's layer, so the cameras that cull by
            // layer treat it like the panel.
            GrUnity.setLayersRecursively(trophy.transform, base.gameObject.layer);
            // Setting transform.parent keeps the trophy's world position. It is not moved to the
            // handle's origin.
            trophy.transform.parent = this.trophyHandle;
        }
    }
}
