// Stands in for the media-session library (CTMFSessControl): plays the file with WPF's MediaPlayer
// (sound only; a video renderer is not rebuilt) and reports the session's events to the callback.

using System;
using System.Windows.Media;

namespace Meltazo
{
    public enum CTMFSESSIONPROCMSG
    {
        CTMFSESSIONPROCMSG_MESessionStarted,
        CTMFSESSIONPROCMSG_MESessionPaused,
        CTMFSESSIONPROCMSG_MESessionStopped,
        CTMFSESSIONPROCMSG_MESessionEnded,
        CTMFSESSIONPROCMSG_MESessionClosed,
        CTMFSESSIONPROCMSG_MEAudioSessionDeviceRemoved
    }

    public delegate int PFNCTMFSESSIONPROC(CTMFSESSIONPROCMSG AMsg, int lParam, int lParamUserData);

    /// <summary>
    /// One playback session, from initialize to release.
    /// </summary>
    public class CTMFSessControl
    {
        private MediaPlayer Player;
        private PFNCTMFSESSIONPROC SessionCallback;
        private string OpenFilename;

        public bool CTMFHasInitialize()
        {
            return Player != null;
        }

        public bool CTMFSessInitialize(IntPtr AHwnd, string AEndpointID, PFNCTMFSESSIONPROC ACallback)
        {
            SessionCallback = ACallback;
            Player = new MediaPlayer();
            Player.MediaEnded += (sender, e) => SendMessage(CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionEnded);
            OpenFilename = null;
            return true;
        }

        public void CTMFSessRelease()
        {
            if (Player == null) return;
            Player.Close();
            Player = null;
        }

        /// <summary>
        /// MediaPlayer plays on the Windows default endpoint (the simulated device's), so no other
        /// endpoint can be chosen.
        /// </summary>
        public void CTMFSetEndpointID(string AEndpointID)
        {
        }

        /// <summary>
        /// The file already open resumes where it was paused; another file is opened and played
        /// from the start.
        /// </summary>
        public void CTMFPlayFile(string AFilename)
        {
            if (AFilename != OpenFilename)
            {
                Player.Open(new Uri(AFilename));
                OpenFilename = AFilename;
            }
            Player.Play();
            SendMessage(CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionStarted);
        }

        /// <summary>
        /// Stopping rewinds, so the next play starts from the beginning. A released session has
        /// nothing to stop or pause.
        /// </summary>
        public void CTMFStop()
        {
            if (Player == null) return;
            Player.Stop();
            SendMessage(CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionStopped);
        }

        public void CTMFPause()
        {
            if (Player == null) return;
            Player.Pause();
            SendMessage(CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionPaused);
        }

        private void SendMessage(CTMFSESSIONPROCMSG AMsg)
        {
            if (SessionCallback != null) SessionCallback(AMsg, 0, 0);
        }
    }
}
