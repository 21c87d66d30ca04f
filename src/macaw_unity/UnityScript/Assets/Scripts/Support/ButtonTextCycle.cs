/*
 * Rotates a UIButton's label through a list of strings, moving to the next one each time cycleTime
 * seconds have passed. A slot can be given a StringQuery delegate, which rebuilds that slot's text
 * on every frame while the slot is showing. setString and setStringQuery grow both arrays
 * together, so they stay the same length. Update does the timing, the optional query and the label
 * write, and only writes when the text has changed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ButtonTextCycle : MonoBehaviour
{
    public float cycleTime = 1;

    /// <summary>
    /// The list of labels the button cycles through. Its length sets the cycle length.
    /// </summary>
    public string[] strings = new string[0];

    /// <summary>
    /// Optional per-slot text builders. A null entry means the slot uses its fixed string.
    /// </summary>
    private StringQuery[] stringQueries = new StringQuery[0];

    public UIButton button;

    /// <summary>
    /// Time.time of the last advance. It starts at 0, so the first advance happens once Time.time
    /// reaches cycleTime.
    /// </summary>
    private float buttonTime;

    private int stringIndex;

    public void setString(int index, string str)
    {
        // Writing past the end grows the arrays rather than throwing. For example, setString(4, s)
        // on a 2-element list pads it to 5 with empty strings.
        if (index >= this.strings.Length)
        {
            this.setNumberOfStrings(index + 1);
        }
        this.strings[index] = str;
    }

    public void setStringQuery(int index, StringQuery query)
    {
        if (index >= this.stringQueries.Length)
        {
            this.setNumberOfStrings(index + 1);
        }
        this.stringQueries[index] = query;
    }

    /// <summary>
    /// Pads both arrays to count, adding empty strings and null queries. It never shrinks them, so
    /// a smaller count leaves them unchanged.
    /// </summary>
    private void setNumberOfStrings(int count)
    {
        List<string> list = new List<string>(this.strings);

        while (list.Count < count)
        {
            list.Add(string.Empty);
        }
        this.strings = list.ToArray();

        List<StringQuery> list2 = new List<StringQuery>(this.stringQueries);
        while (list2.Count < count)
        {
            list2.Add(null);
        }
        this.stringQueries = list2.ToArray();
    }

    private void Awake()
    {
        // Keeps the period positive. Zero or a negative value would otherwise advance the label on
        // every frame.
        this.cycleTime = Mathf.Max(0.001f, this.cycleTime);
        if (this.button == null)
        {
            this.button = base.GetComponent<UIButton>();
        }
    }

    private void Update()
    {
        if (this.button != null && this.button.spriteText != null && this.strings != null && this.strings.Length != 0)
        {
            float time = Time.time;
            if (time - this.buttonTime >= this.cycleTime)
            {
                this.buttonTime = time;
                // Wraps around the list. With 3 strings, index 2 becomes (2+1)%3 = 0.
                this.stringIndex = (this.stringIndex + 1) % this.strings.Length;
            }

            if (this.stringIndex < this.stringQueries.Length && this.stringQueries[this.stringIndex] != null)
            {
                // The query overwrites the stored string, so the text it returns stays in strings
                // after the slot is left.
                this.strings[this.stringIndex] = this.stringQueries[this.stringIndex](this.stringIndex);
            }
            // Assigns only when the text differs, which avoids rebuilding the label on every
            // frame.
            if (this.strings[this.stringIndex] != this.button.spriteText.text)
            {
                this.button.spriteText.Text = this.strings[this.stringIndex];
            }
        }
    }

    public delegate string StringQuery(int index);
}
