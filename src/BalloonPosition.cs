namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// Identifies the positioning of a balloon notification.
    /// </summary>
	public enum BalloonPosition
    {
        /// <summary>
        /// The default position.
        /// </summary>
        Default,

        /// <summary>
        /// Centered position.
        /// </summary>
        Center,

        /// <summary>Bottom left.</summary>
        BottomLeft,

        /// <summary>Bottom right.</summary>
        BottomRight,

        /// <summary>Top left.</summary>
        TopLeft,

        /// <summary>Top right.</summary>
        TopRight,
    }
}
