using System;
using System.Runtime.InteropServices;

namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    public class NotifyIconPosition
    {
        [DllImport("shell32.dll", SetLastError = true)]
        private static extern int Shell_NotifyIconGetRect([In] ref NOTIFYICONIDENTIFIER identifier, out RECT iconLocation);

        public static RECT GetNotifyIconRect(NotifyIconData iconData)
        {
            RECT rect = new RECT();

            NOTIFYICONIDENTIFIER notifyIconIdentifier = new NOTIFYICONIDENTIFIER
            {
                cbSize = (uint)Marshal.SizeOf(typeof(NOTIFYICONIDENTIFIER)),
                hWnd = iconData.WindowHandle,
                uID = iconData.TaskbarIconId,
                guidItem = iconData.TaskbarIconGuid
            };

            // The HRESULT is not checked, so on failure the caller gets an all-zero rectangle
            // rather than an error.
            Shell_NotifyIconGetRect(ref notifyIconIdentifier, out rect);

            return rect;
        }
    }

    /// <summary>
    /// Field order and types must match the native layout, since the struct is passed by reference
    /// to shell32.
    /// </summary>
    public struct NOTIFYICONIDENTIFIER
    {
        public uint cbSize;
        //Handle to the window that owns the notification icon
        public IntPtr hWnd;

        //Application-defined identifier of the taskbar icon. The Shell uses either uID or guidItem to identify which icon to operate on, when Shell_NotifyIconGetRect is called. If guidItem is specified, uID is  ignored. 
        public uint uID;

        //An application-defined GUID that identifies the icon. Version 5.2 of Shell32.dll and later support this member. The Shell uses either uID or guidItem to identify which icon to operate on. If guidItem is specified, uID is ignored. 
        public Guid guidItem;
    }

    /// <summary>
    /// Field order must match the native RECT: left, top, right, bottom, in screen coordinates.
    /// </summary>
    public struct RECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }
}
