using System;

namespace Hardcodet.Wpf.TaskbarNotification
{
	/// <summary>
	/// Error that is raised when <see cref="TaskbarIcon"/> is created
	/// in an environment where no system tray can be located.
	/// </summary>
	public class TrayNotFoundException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TrayNotFoundException"/> class.
		/// </summary>
		/// <param name="message">The error message.</param>
		public TrayNotFoundException(string message)
		: base(message) { }
	}
}
