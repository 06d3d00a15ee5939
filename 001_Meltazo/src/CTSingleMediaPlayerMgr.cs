/*
 * Keeps at most one CTMediaPlayerWindow in a static field and routes creation, closing, stop and
 * pause through it, so every caller works on the same player. The window is created owned by the
 * given window and kept off the taskbar, but it is not shown here.
 */
using System.Windows;

namespace Meltazo
{
    public class CTSingleMediaPlayerMgr
    {
        private static CTMediaPlayerWindow CTMediaPlayerWin = null;

        public static void CreateCTMediaPlayerWindow(Window AOwnerWindow)
        {
            // A second call keeps the existing window and ignores the new owner.
            if (CTMediaPlayerWin != null) return;

            try
            {
                CTMediaPlayerWin = new CTMediaPlayerWindow();
                CTMediaPlayerWin.ShowInTaskbar = false;
                CTMediaPlayerWin.Owner = AOwnerWindow;
            }
            catch
            {
                // If construction fails, the field stays null and the other methods do nothing.
                CTMediaPlayerWin = null;
            }
        }

        public static void CloseCTMediaPlayerWindow()
        {
            if (CTMediaPlayerWin != null)
            {
                CTMediaPlayerWin.Close();
                // Cleared after closing so the next create call builds a new window.
                CTMediaPlayerWin = null;
            }
        }

        public static CTMediaPlayerWindow GetCTMediaPlayerWindow()
        {
            return CTMediaPlayerWin;
        }

        public static void StopAllCTMediaPlayers()
        {
            // Stop and pause act only while the session reports playback started or paused.
            if (CTMediaPlayerWin != null && CTMediaPlayerWin.IsPlayerActive)
                 CTMediaPlayerWin.Stop();
        }

        public static void PauseAllCTMediaPlayers()
        {
            if (CTMediaPlayerWin != null && CTMediaPlayerWin.IsPlayerActive)
                CTMediaPlayerWin.Pause();
        }
    }
}
