// Stands in for the media-session library (CTMFSessControl): plays the file with WPF's MediaPlayer
// (sound only; a video renderer is not rebuilt) and reports the session's events to the callback. A
// file that can't be opened or played ends the session (Ended), as the callers handle a failed one.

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
            Player.MediaOpened += (sender, e) => SendMessage(CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionStarted);
            Player.MediaFailed += (sender, e) =>
            {
                OpenFilename = null;
                SendMessage(CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionEnded);
            };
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
        /// The file already open resumes where it was paused (Started at once); another file is
        /// opened and played from the start, Started when it has opened, Ended when it can't be.
        /// </summary>
        public void CTMFPlayFile(string AFilename)
        {
            if (AFilename == OpenFilename)
            {
                Player.Play();
                SendMessage(CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionStarted);
                return;
            }
            try
            {
                Player.Open(new Uri(AFilename));
            }
            catch (Exception)
            {
                SendMessage(CTMFSESSIONPROCMSG.CTMFSESSIONPROCMSG_MESessionEnded);
                return;
            }
            OpenFilename = AFilename;
            Player.Play();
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
