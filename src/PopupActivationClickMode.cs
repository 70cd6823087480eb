namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>Defines how tray popups are being activated.</summary>
    public enum PopupActivationClickMode
    {
        /// <summary>Mouse button has been pressed.</summary>
        Press,
        /// <summary>Mouse button has been released.</summary>
        Release,
    }
}
