namespace App.Archiving {
    using System;

    /// <summary>
    /// Carries one line of text to the logging event handlers. The text cannot change after
    /// construction.
    /// </summary>
    internal class LogEventArgs : EventArgs {
        internal LogEventArgs(string e) {
            text = e;
        }

        internal string GetText() {
            return text;
        }

        private readonly string text;
    }
}
