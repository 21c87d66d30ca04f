using UnityEngine;

public partial class GrConsole
{
    // Queues a message for the console (and the log file when the LogFile setting is on); log also sends it to
    // the engine's log, whose callback must not bring it back.
    public void addMessage(eType type, string str, bool log)
    {
        Message message = new Message();
        message.mType = type;
        message.mText = str;
        mTextBuffList.Add(message);

        if (mSettingLogFile != null && mSettingLogFile.value)
        {
            if (mLogFile == null)
            {
                mLogFile = new GrOutputFile("console.log", false);
            }
            mLogFile.write(str);
            mLogFile.flush();
        }

        if (log)
        {
            mLogCallbackActive = false;
            Debug.Log(str);
            mLogCallbackActive = true;
        }
    }
}
