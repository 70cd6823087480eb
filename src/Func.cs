#if NET35
using System;

namespace Hardcodet.Wpf.TaskbarNotification
{
	/// <summary>
	/// This file provides implementations for core delegates that are missing in
	/// prior .NET versions. By maintaining these precise class names and namespaces,
	/// we can avoid compiler errors when implementations are globally imported using
	/// a using directive.
	/// </summary>
	public delegate void Action();
	public delegate TResult Func<TResult>();
}

#endif
