using System;
using System.Collections.Generic;
using System.Linq;
using FormWindowState = System.Windows.Forms.FormWindowState;
using DriveSnap;

namespace Core
{
    /// <summary>
    /// The view manager: the states of the open views and of the last closed view of each type,
    /// most recently activated last, kept in the settings file as one record. Each state is
    /// written as fields split by FieldSeparator, the states split by StateSeparator.
    /// </summary>
    internal static class PreferenceStore
    {
        private const char StateSeparator = '|';
        private const char FieldSeparator = ',';

        private static readonly List<SessionState> states = new List<SessionState>();

        /// <summary>
        /// Registers a view: it takes a remembered closed state of its type (or a new one) unless
        /// it already has one, and its document text (when it has a document) is recorded.
        /// </summary>
        internal static void Register(View view)
        {
            lock (states)
            {
                if (view.viewState == null)
                {
                    view.viewState = states.FirstOrDefault(s => s.OpenedView == null && s.TypeName == view.GetType().Name) ?? new SessionState { TypeName = view.GetType().Name };
                }
                if (!states.Contains(view.viewState))
                {
                    states.Add(view.viewState);
                }
                if (view.IsHandleCreated)
                {
                    // A shown view (registered again at its close) records its window.
                    view.SaveState();
                }
                view.viewState.OpenedView = view;
                if (view.Parameters != null)
                {
                    view.viewState.Document = view.Parameters.ToString();
                }
            }
        }

        /// <summary>
        /// A view was closed by the user: its state is kept as the last closed one of its type.
        /// </summary>
        internal static void RememberClosed(SessionState state)
        {
            lock (states)
            {
                states.RemoveAll(s => s.OpenedView == null && s.TypeName == state.TypeName);
                states.Add(state);
            }
        }

        /// <summary>
        /// A view was activated: its state becomes the most recent one.
        /// </summary>
        internal static void MarkActivated(SessionState state)
        {
            lock (states)
            {
                if (states.Remove(state))
                {
                    states.Add(state);
                }
            }
        }

        /// <summary>
        /// The open views of type T, oldest activation first.
        /// </summary>
        internal static IEnumerable<T> GetInstances<T>() where T : View
        {
            lock (states)
            {
                return states.Select(s => s.OpenedView).OfType<T>().ToList();
            }
        }

        /// <summary>
        /// The states of the views that were open when the program last ended, not reopened yet.
        /// </summary>
        internal static List<SessionState> GetReopenStates()
        {
            lock (states)
            {
                return states.Where(s => s.WasOpen && s.OpenedView == null).ToList();
            }
        }

        internal static void Deserialize(string text)
        {
            lock (states)
            {
                states.Clear();
                foreach (string record in text.Split(new[] { StateSeparator }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] fields = record.Split(FieldSeparator);
                    SessionState state = new SessionState();
                    state.TypeName = fields[0];
                    state.WasOpen = bool.Parse(fields[1]);
                    state.Geometry.Bounds = new System.Drawing.Rectangle(PairParser.ParseInt(fields[2]), PairParser.ParseInt(fields[3]), PairParser.ParseInt(fields[4]), PairParser.ParseInt(fields[5]));
                    state.Geometry.WindowState = (FormWindowState)PairParser.ParseInt(fields[6]);
                    state.Geometry.Visible = bool.Parse(fields[7]);
                    state.Document = PairParser.DecodeBase64(fields[8]);
                    states.Add(state);
                }
            }
        }

        internal static string Serialize()
        {
            lock (states)
            {
                return string.Join(StateSeparator.ToString(), states.Select(s => string.Join(FieldSeparator.ToString(), s.TypeName, (s.OpenedView != null).ToString(),
                    PairParser.FormatInt(s.Geometry.Bounds.X), PairParser.FormatInt(s.Geometry.Bounds.Y), PairParser.FormatInt(s.Geometry.Bounds.Width), PairParser.FormatInt(s.Geometry.Bounds.Height),
                    PairParser.FormatInt((int)s.Geometry.WindowState), s.Geometry.Visible.ToString(), PairParser.EncodeBase64(s.Document))));
            }
        }
    }
}
