/*
 * Keeps the handlers to run when the splash form closes; OnCompleted calls them all with a null
 * sender.
 */
using System;

namespace DriveSnap
{
    public partial class SplashScreen
    {
        /// <summary>
        /// Has the same shape as EventHandler, so a SplashShownHandler's Invoke can be wrapped into
        /// one.
        /// </summary>
        internal delegate void SplashShownHandler(object sender, EventArgs e);
        
        private EventHandler<EventArgs> completedHandlers;

        internal void AddCompletedHandler(EventHandler<EventArgs> handler)
        {
            this.completedHandlers += handler;
        }

        internal void RemoveCompletedHandler(EventHandler<EventArgs> handler)
        {
            this.completedHandlers -= handler;
        }

        private void OnCompleted(EventArgs e)
        {
            this.completedHandlers?.Invoke(null, e);
        }
    }
}
