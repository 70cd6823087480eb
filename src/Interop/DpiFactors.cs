namespace Hardcodet.Wpf.TaskbarNotification.Interop
{
    /// <summary>
    /// Represents the DPI scaling factors for the X and Y axes.
    /// </summary>
    public class DpiFactors
    {
        /// <summary>
        /// Creates a new instance of <see cref="DpiFactors"/>.
        /// </summary>
        public DpiFactors(double xFactor, double yFactor)
        {
            // Both factors are set only here, since the properties are get-only; zero, negative or
            // NaN values are stored as given.
            this.XFactor = xFactor;
            this.YFactor = yFactor;
        }

        /// <summary>
        /// The scaling factors for the X axis.
        /// </summary>
        public double XFactor { get; }

        /// <summary>
        /// The scaling factors for the Y axis.
        /// </summary>
        public double YFactor { get; }
    }
}
