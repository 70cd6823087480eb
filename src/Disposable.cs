using System;

namespace Hardcodet.Wpf.TaskbarNotification
{
    /// <summary>
    /// Provides a way for a method to return a handle that will
    /// unregister a callback upon disposal.
    /// </summary>
    public class Disposable : IDisposable
    {
        /// <summary>
        /// An action to run when this object has been disposed.
        /// </summary>
        private readonly Action _disposeAction;

        /// <summary>
        /// Value indicating whether the object was already disposed.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="Disposable"/> class.
        /// </summary>
        /// <param name="disposeAction">The method to run upon 
        /// Disposal.</param>
        public Disposable(Action disposeAction)
        {
            _disposeAction = disposeAction;
        }

        /// <summary>
        /// Disposes the object and runs the dispose action.
        /// </summary>
        public void Dispose()
        {
            // The action runs at most once, however often Dispose is called. A null action is
            // accepted, and Dispose then only marks the object disposed.
            if (!_disposed && _disposeAction != null)
            {
                _disposeAction();
            }
            // This is set after the action returns, so if the action throws, the flag stays false
            // and a later Dispose runs it again.
            _disposed = true;
        }
    }
}
