/*
 * Carries one read-only text to the handlers of CacheManager's message and line-logged events.
 */
namespace App.Archiving {
    using System;

    internal class LogEventArgs : EventArgs {
        internal LogEventArgs(string message) {
            text = message;
        }

        internal string GetText() {
            return text;
        }

        private readonly string text;
    }
}
