/*
 * A per-frame state machine: Idle checks the setting and the network and starts one request, and
 * Checking polls that request until it is done. Finished and Error end the work, since Update has
 * no case for them. Each change is raised at once to StateChangeHandler listeners.
 */
using System;
using UnityEngine;

// The boot-time content updater (on the SystemUpdater prefab): asks the content server (AWSServerConfig.DownloadUrl)
// for updates and reports Finished, or Error when the server can't be reached.
public class UpdateSystem : MonoBehaviour
{
    public enum UpdateState
    {
        Idle,
        Checking,
        Finished,
        Error,
    }

    public class StateChangeEventArgs : EventArgs
    {
        public StateChangeEventArgs(UpdateState state)
        {
            State = state;
        }

        public UpdateState State;
    }

    public event EventHandler<StateChangeEventArgs> StateChangeHandler;

    private UpdateState mState = UpdateState.Idle;
    private WWW mRequest;
    private float mDownloadProgress;

    public float TotalDownloadProgress()
    {
        return mDownloadProgress;
    }

    void Update()
    {
        switch (mState)
        {
            case UpdateState.Idle:
                string url = AWSServerConfig.DownloadUrl;
                // An empty download setting or no network fails straight away, without a request.
                if (string.IsNullOrEmpty(url) || Application.internetReachability == NetworkReachability.NotReachable)
                {
                    setState(UpdateState.Error);
                    break;
                }
                mRequest = new WWW(url);
                setState(UpdateState.Checking);
                break;
            case UpdateState.Checking:
                // Still running: the same request is checked again next frame.
                if (!mRequest.isDone)
                {
                    break;
                }
                if (!string.IsNullOrEmpty(mRequest.error))
                {
                    setState(UpdateState.Error);
                    break;
                }
                // Progress goes from 0 to 1 only on success; an error leaves it at 0.
                mDownloadProgress = 1.0f;
                setState(UpdateState.Finished);
                break;
        }
    }

    private void setState(UpdateState state)
    {
        mState = state;
        // Listeners run synchronously within the Update call that changed the state.
        if (StateChangeHandler != null)
        {
            StateChangeHandler(this, new StateChangeEventArgs(state));
        }
    }
}
