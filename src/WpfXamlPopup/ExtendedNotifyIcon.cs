using System;
using System.Windows.Forms;

namespace ExtendedWindowsControls
{
    /// <summary>
    /// Tray icon that also reports when the mouse has left it, which a NotifyIcon alone doesn't.
    /// </summary>
    public class ExtendedNotifyIcon : IDisposable
    {
        public NotifyIcon targetNotifyIcon;
        private Timer delayMouseLeaveEventTimer;
        private System.Drawing.Point notifyIconMousePosition;

        public delegate void MouseLeaveHandler();
        public event MouseLeaveHandler MouseLeave;
        public delegate void MouseMoveHandler();
        public event MouseMoveHandler MouseMove;

        public ExtendedNotifyIcon()
        {
            targetNotifyIcon = new NotifyIcon();
            targetNotifyIcon.Visible = true;
            targetNotifyIcon.MouseMove += new MouseEventHandler(targetNotifyIcon_MouseMove);

            // Ticks on the UI thread: the MouseLeave handlers touch WPF elements.
            delayMouseLeaveEventTimer = new Timer();
            delayMouseLeaveEventTimer.Interval = 100;
            delayMouseLeaveEventTimer.Tick += new EventHandler(delayMouseLeaveEventTimer_Tick);
        }

        private void targetNotifyIcon_MouseMove(object sender, MouseEventArgs e)
        {
            notifyIconMousePosition = Cursor.Position;
            delayMouseLeaveEventTimer.Start();

            if (MouseMove != null)
            {
                MouseMove();
            }
        }

        /// <summary>
        /// A cursor that has moved since the last move over the icon has left it.
        /// </summary>
        private void delayMouseLeaveEventTimer_Tick(object sender, EventArgs e)
        {
            if (Cursor.Position != notifyIconMousePosition)
            {
                delayMouseLeaveEventTimer.Stop();

                if (MouseLeave != null)
                {
                    MouseLeave();
                }
            }
        }

        public void StopMouseLeaveEventFromFiring()
        {
            delayMouseLeaveEventTimer.Stop();
        }

        public void Dispose()
        {
            delayMouseLeaveEventTimer.Dispose();
            targetNotifyIcon.Dispose();
        }
    }
}
