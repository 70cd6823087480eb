using System;
using System.Runtime.InteropServices;

namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    /// <summary>
    /// Win32 functions of user32 that the library calls.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Finds the top-level window with the given class name and window name.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        /// <summary>
        /// Posts a message to the queue of the window's thread and returns at once.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
    }
}
