/*
 * Animates one challenge row. PlaySheen plays a sheen animation, shows the check mark halfway
 * through and fires onSheenDone at the end. StartFade fades the row's text and check mark to clear
 * over one second while enlarging the row. If the challenge is complete, the row then swaps in the
 * next description and status (stored by SetNextChallenge) and fades back in. The fade steps
 * reschedule themselves with MonoBehaviour.Invoke using method names as strings, so renaming those
 * methods silently stops the sequence.
 */
using UnityEngine;

public class Event_ChallengeComplete : MonoBehaviour
{
    public delegate void OnSheenDone();

    /// <summary>
    /// Seconds between fade steps, about 30 steps per second at the default.
    /// </summary>
    public float InternalFrameDelay = 0.033f;

    public SpriteText challengeDescField;

    public SpriteText challengeStatusField;

    public bool autoSheen;

    public float sheenDelay;

    public float scaleOutFactor = 1.1f;

    public Transform sheen;

    public SimpleSprite checkMark;

    /// <summary>
    /// False while a fade-out is running, and set true when it ends.
    /// </summary>
    public bool done;

    /// <summary>
    /// Called once the sheen animation's clip length has passed after PlaySheen.
    /// </summary>
    public Event_ChallengeComplete.OnSheenDone onSheenDone;

    private float fadeTimer;

    private bool mChallengeCompleted;

    private string mNextDesc = string.Empty;

    private string mNextStatus = string.Empty;

    public void SetChallenge(string desc, string status)
    {
        this.challengeDescField.Text = desc;
        this.challengeStatusField.Text = status;
    }

    public void SetNextChallenge(string desc, string status)
    {
        this.mNextDesc = desc;
        this.mNextStatus = status;
    }

    public void setChallengeComplete(bool state)
    {
        // Shows or hides the check mark at once. PlaySheen reapplies it at the animation's
        // midpoint.
        this.mChallengeCompleted = state;
        this.autoShowCheckMark();
    }

    public bool getChallengeComplete()
    {
        return this.mChallengeCompleted;
    }

    public float PlaySheen()
    {
        this.sheen.animation.Play("ChallengeSheen");
        // Uses the default clip's length for both timers. This matches "ChallengeSheen" only if
        // that is the default clip.
        float length = this.sheen.animation.clip.length;
        base.Invoke("autoShowCheckMark", length / 2f);
        base.Invoke("sheenDoneCallback", length);
        return length;
    }

    public void StartFade()
    {
        this.sheen.animation.Play("MissionSheen_off");
        this.fadeTimer = Time.time;
        this.done = false;

        this.FadeOut();
    }

    private void FadeOut()
    {
        // Lerp's t is the elapsed seconds, clamped to 0..1, so the fade lasts one second no matter
        // the step rate.
        Color atime = Color.Lerp(Color.white, Color.clear, Time.time - this.fadeTimer);

        this.challengeDescField.SetColor(atime);
        this.challengeStatusField.SetColor(atime);
        this.checkMark.SetColor(atime);
        
        // Scaling compounds on each step. With the defaults, about 30 steps at 1.1 grow the row
        // roughly 17 times before UnFade resets it.
        base.transform.localScale *= this.scaleOutFactor;

        if (Time.time - this.fadeTimer < 1f)
        {
            base.Invoke("FadeOut", this.InternalFrameDelay);
        }
        else
        {
            this.done = true;
            // Only completed challenges fade back in. Others stay transparent and enlarged, with
            // done set to true.
            if (this.mChallengeCompleted)
            {
                this.UnFade();
            }
        }
    }

    public void UnFade()
    {
        // Undoes the compounded scale-out before the next text appears.
        base.transform.localScale = Vector3.one;
        if (this.mChallengeCompleted)
        {
            this.SetChallenge(this.mNextDesc, this.mNextStatus);
        }
        this.fadeTimer = Time.time;
        this.fadeIn();
    }

    private void fadeIn()
    {
        // Fades only the two text fields. The check mark keeps whatever colour the fade-out left
        // on it.
        Color color = Color.Lerp(Color.clear, Color.white, Time.time - this.fadeTimer);

        this.challengeDescField.SetColor(color);
        this.challengeStatusField.SetColor(color);
        
        if (Time.time - this.fadeTimer < 1f)
        {
            base.Invoke("fadeIn", this.InternalFrameDelay);
        }
    }

    private void autoShowCheckMark()
    {
        this.showCheckMark(this.mChallengeCompleted);
    }

    private void showCheckMark(bool b)
    {
        if (this.checkMark != null)
        {
            this.checkMark.renderer.enabled = b;
        }
    }

    private void sheenDoneCallback()
    {
        if (this.onSheenDone != null)
        {
            this.onSheenDone();
        }
    }

    private void Start()
    {
        // Hides the check mark at start, so it appears only through PlaySheen or
        // setChallengeComplete.
        this.showCheckMark(false);
        if (this.autoSheen)
        {
            // Clearing the flag keeps a later Start-like call from queuing a second automatic
            // sheen.
            this.autoSheen = false;
            base.Invoke("PlaySheen", this.sheenDelay);
        }
    }
}
