/*
 * Keeps an on-screen scrolling log and a registry of typed commands for debugging. Text comes in
 * through addMessage, including every Unity log entry via logCallback, and waits in a pending
 * buffer. renderConsole first drains that buffer, splitting each text into numbered lines that fit
 * the console width. It then draws the visible window of lines and four scroll buttons under a
 * world matrix that update builds from the position and scale. updateInput maps a press back
 * through that matrix to scroll, and setSize supplies the line count, button rectangles and wrap
 * width that rendering relies on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class GrConsole : GrSingleton<GrConsole>
{
    /// <summary>
    /// Message categories; each value indexes sMessageColors, and Count is the number of categories
    /// rather than a category itself.
    /// </summary>
    public enum eType
    {
        Message,
        Warning,
        Error,
        Execute,
        Network,
        Io,
        Localization,
        Memory,
        Analytics,
        Bundle,
        Count,
    }

    private class Message
    {
        public int mLineId;
        public eType mType;
        public string mText;
    }

    private const float sButtonSize = 30.0f;
    private const float kLineSize = 20.0f;

    /// <summary>
    /// Text colour per eType, in enum order; the constructor asserts that the length equals
    /// eType.Count, which is ten.
    /// </summary>
    private static Color[] sMessageColors = new Color[] {
        Color.white,
        new Color(1.0f, 1.0f, 0.2f, 1.0f),
        new Color(1.0f, 0.6f, 0.6f, 1.0f),
        new Color(0.6f, 0.6f, 1.0f, 1.0f),
        new Color(0.5f, 1.0f, 0.5f, 1.0f),
        new Color(1.0f, 0.5f, 0.0f, 1.0f),
        new Color(1.0f, 0.5f, 1.0f, 1.0f),
        new Color(0.5f, 1.0f, 1.0f, 1.0f),
        new Color(0.58f, 0.44f, 0.86f, 1.0f),
        new Color(1.0f, 0.41f, 0.71f, 1.0f),
    };
    private static float kLineIdSize = 60.0f;
    /// <summary>
    /// Height kept free for a text field below the log; setSize and renderConsole subtract it,
    /// together with the spacing, from the console height.
    /// </summary>
    private static float mTextFieldHeight = 0.0f;
    private static float mTextFieldSpacing = 2.0f;

    private GrSettingsBool mShowConsole;
    private GrSettingsBool mSettingLogFile;
    /// <summary>
    /// Index in mTextList of the top visible line.
    /// </summary>
    private int mIndex;
    private int mLineCount;
    /// <summary>
    /// Last line number handed out; the first message gets 1, which is shown as 0001.
    /// </summary>
    private int mCurrentLineId;
    private List<Message> mTextList;
    /// <summary>
    /// Pending texts not yet wrapped into mTextList; processBufferedMessages drains it.
    /// </summary>
    private List<Message> mTextBuffList;
    private Dictionary<string, Func<string[], string>> mConsoleFunctions;
    private Matrix4x4 mMatWorld;
    private Rect mRectLineUp;
    private Rect mRectLineDown;
    private Rect mRectPageUp;
    private Rect mRectPageDown;
    private GrOutputFile mLogFile;
    private Vector2 mPositon = new Vector2(0.0f, 0.0f);
    private Vector2 mSize = new Vector2(0.0f, 0.0f);
    private float mScale = 1.0f;
    private bool mLogCallbackActive = true;

    public GrConsole()
    {
        GrDebug.assert(sMessageColors.Length == (int)eType.Count);
        mConsoleFunctions = new Dictionary<string, Func<string[], string>>();
        mTextList = new List<Message>();
        mTextBuffList = new List<Message>();
        // From here on, every Unity log entry is routed to logCallback.
        Application.RegisterLogCallback(logCallback);
        // Reads from Main.instance.debugSettings, so those settings must be loaded before the
        // console is created.
        GrSettings settings = Main.instance.debugSettings;
        mShowConsole = settings.getBool("ShowConsole");
        mSettingLogFile = settings.getBool("LogFile");
    }

    ~GrConsole()
    {
    }

    public void update()
    {
        // Scales x and y, then places the position in the translation column, so console
        // coordinates are scaled first and then offset.
        mMatWorld = Matrix4x4.Scale(new Vector3(mScale, mScale, 1.0f));
        mMatWorld.SetColumn(3, new Vector4(mPositon.x, mPositon.y, 0.0f, 1.0f));
    }

    public void toggleConsole()
    {
        mShowConsole.toggle();
    }

    public void renderConsole()
    {
        // Drained even while the console is hidden, so line numbers stay current and the buffer
        // does not build up.
        processBufferedMessages();
        if (!mShowConsole.value)
            return;

        GrRenderer renderer = GrSingleton<GrRenderer>.instance;
        renderer.setWorldMatrix(mMatWorld);
        // Half-transparent black backdrop over the log area, leaving room for the text field below
        // it.
        renderer.rect2d(new Rect(0.0f, 0.0f, 0.0f + mSize.x, mSize.y - mTextFieldHeight - mTextFieldSpacing), new Color(0.0f, 0.0f, 0.0f, 0.5f));

        // Draws at most mLineCount lines starting at mIndex, and stops early when the list is
        // shorter.
        for (int line = mIndex; line < mIndex + mLineCount; ++line) {
            if (line >= mTextList.Count)
                break;
            Message message = mTextList[line];
            Color color = sMessageColors[(int)message.mType];
            float top = 4.0f + (line - mIndex) * kLineSize;
            renderer.text2d(new Rect(4.0f, top, mSize.x, kLineSize), string.Format("{0:D4}:", message.mLineId), color);
            renderer.text2d(new Rect(4.0f + kLineIdSize, top, mSize.x - kLineIdSize, kLineSize), message.mText, color);
        }

        renderer.text2d(mRectLineUp, "^");
        renderer.text2d(mRectLineDown, "v");
        renderer.text2d(mRectPageUp, "PU");
        renderer.text2d(mRectPageDown, "PD");
        // Reset so that later 2D drawing is neither scaled nor offset.
        renderer.setWorldMatrix(Matrix4x4.identity);
    }

    public void updateInput(Vector2 pressedPosition)
    {
        // The inverse world matrix turns the screen press into console-local coordinates, so the
        // button rectangles from setSize can be tested directly.
        Vector4 local = mMatWorld.inverse * new Vector4(pressedPosition.x, pressedPosition.y, 0.0f, 1.0f);
        Vector2 point = new Vector2(local.x, local.y);

        if (mRectLineUp.Contains(point))
            --mIndex;
        if (mRectLineDown.Contains(point))
            ++mIndex;
        if (mRectPageUp.Contains(point))
            mIndex -= mLineCount;
        if (mRectPageDown.Contains(point))
            mIndex += mLineCount;

        // Clamps to the last full page, then to zero. Example: with 50 lines and 9 per page,
        // mIndex is capped at 41; with 5 lines the cap is -4, and the next check raises it to 0.
        if (mIndex >= mTextList.Count - mLineCount)
            mIndex = mTextList.Count - mLineCount;
        if (mIndex < 0)
            mIndex = 0;
    }

    public void addMessage(eType type, string str)
    {
        addMessage(type, str, true);
    }

    public void setPosition(Vector2 position)
    {
        mPositon = position;
    }

    public void setSize(Vector2 size)
    {
        mSize = size;
        // Number of whole lines that fit; for example, a height of 200 with spacing 2 gives (200 -
        // 0 - 2) / 20 = 9.
        mLineCount = (int)((mSize.y - mTextFieldHeight - mTextFieldSpacing) / kLineSize);
        // The line buttons sit 60 units in from the right edge and the page buttons in the last 30
        // units, with a top row at 4 and a second row at 34.
        mRectLineUp = new Rect(0.0f + mSize.x - 60.0f, 4.0f, sButtonSize, sButtonSize);
        mRectLineDown = new Rect(0.0f + mSize.x - 60.0f, 34.0f, sButtonSize, sButtonSize);
        mRectPageUp = new Rect(0.0f + mSize.x - sButtonSize, 4.0f, sButtonSize, sButtonSize);
        mRectPageDown = new Rect(0.0f + mSize.x - sButtonSize, 34.0f, sButtonSize, sButtonSize);
    }

    public void setScale(float scale)
    {
        mScale = scale;
    }

    public void add(string keyString, Func<string[], string> fName)
    {
        // Names are stored in lower case, and runCommand lowers its command too, so matching
        // ignores case; if a name is registered twice, the second registration is reported and the
        // first is kept.
        keyString = keyString.ToLower();
        if (mConsoleFunctions.ContainsKey(keyString)) {
            addMessage(eType.Error, string.Format("Console: Duplicate command {0}", keyString));
            return;
        }
        mConsoleFunctions.Add(keyString, fName);
    }

    public bool isVisible()
    {
        return mShowConsole.value;
    }

    public bool runCommand(string str)
    {
        if (str == null || str.Length == 0) {
            addMessage(eType.Error, "Error: No command to run.\n");
            return false;
        }

        // Splits on each single space or tab, so args[0] is the command name itself and repeated
        // spaces produce empty arguments.
        string[] args = str.Split(new char[] { ' ', '\t' });
        string command = args[0].ToLower();
        if (!mConsoleFunctions.ContainsKey(command)) {
            addMessage(eType.Error, string.Format("Error: Command '{0}' not found.\n", command));
            return false;
        }

        addMessage(eType.Execute, string.Format("Executing: {0}.\n", str));
        // The handler returns an empty string on success; any other text is reported as the error.
        string result = mConsoleFunctions[command](args);
        if (result.Length > 0) {
            addMessage(eType.Error, string.Format("Error: Command '{0}' - {1}.\n", command, result));
            return false;
        }
        return true;
    }

    private void processBufferedMessages()
    {
        if (mTextBuffList.Count == 0)
            return;

        while (mTextBuffList.Count > 0) {
            eType type = mTextBuffList[0].mType;
            string text = mTextBuffList[0].mText;

            string fitted = text;
            // Drops characters from the end until the text fits beside the line-number column. The
            // cut-off part goes back to the front of the buffer and becomes the next line; for
            // example, a 100-character text that fits 40 characters gives a 40-character line, and
            // the other 60 are then measured again.
            while (GrSingleton<GrRenderer>.instance.calculateWidth(fitted) > mSize.x - kLineIdSize) {
                fitted = fitted.Remove(fitted.Length - 1);
            }

            Message message = new Message();
            message.mLineId = ++mCurrentLineId;
            message.mType = type;
            message.mText = fitted;

            // Outside the macOS editor, only the newest 100 lines are kept.
            if (Application.platform != RuntimePlatform.OSXEditor) {
                while (mTextList.Count > 99) {
                    mTextList.RemoveAt(0);
                }
            }
            mTextList.Add(message);

            string remainder = text.Substring(fitted.Length);
            mTextBuffList.RemoveAt(0);
            if (remainder.Length > 0) {
                Message rest = new Message();
                rest.mText = remainder;
                rest.mType = type;
                mTextBuffList.Insert(0, rest);
            }
        }

        // Scrolls to the bottom so that the newest lines show once new text has arrived.
        mIndex = mTextList.Count - mLineCount;
        if (mIndex < 0)
            mIndex = 0;
    }

    private void logCallback(string logString, string stackTrace, LogType type)
    {
        if (!mLogCallbackActive)
            return;

        eType messageType;
        // Error, Assert and Exception all show as Error, Warning shows as Warning, and everything
        // else as Message; this path passes false to addMessage, whereas the public two-argument
        // overload passes true.
        switch (type) {
            case LogType.Error:
                messageType = eType.Error;
                break;
            case LogType.Warning:
                messageType = eType.Warning;
                break;
            case LogType.Assert:
                messageType = eType.Error;
                break;
            case LogType.Exception:
                messageType = eType.Error;
                break;
            default:
                messageType = eType.Message;
                break;
        }
        addMessage(messageType, logString, false);
    }
}
