using System;
using System.Threading;
using System.Windows;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// A simple container class to transport the state of a balloon
    /// show and to expire the balloon.
    /// </summary>
    public class BalloonTimerState : IDisposable
    {
        private bool _disposed;

        /// <summary>
        /// The balloon to expire.
        /// </summary>
        public UIElement Balloon
        {
            get;
            set;
        }

        /// <summary>
        /// A timer that is changed to expire the balloon in the callback.
        /// </summary>
        public Timer Timer
        {
            get;
            set;
        }

        /// <summary>
        /// Releases only the timer; the balloon is left open. Repeated calls do nothing after the
        /// first, so the timer is disposed at most once.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            // Timer may never have been assigned, so a null timer is skipped.
            if (Timer != null)
            {
                Timer.Dispose();
            }
            _disposed = true;
        }
    }
}
