using System;

namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    /// <summary>
    /// Identifies a taskbar icon: the window that owns it and its id or GUID.
    /// </summary>
    public class NotifyIconData
    {
        /// <summary>
        /// Handle to the window that receives the icon's notifications.
        /// </summary>
        public IntPtr WindowHandle { get; set; }

        /// <summary>
        /// The application-defined identifier of the taskbar icon.
        /// </summary>
        public uint TaskbarIconId { get; set; }

        /// <summary>
        /// The application-defined GUID of the taskbar icon.
        /// </summary>
        public Guid TaskbarIconGuid { get; set; }
    }
}
