// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinDock
{
    /// <summary>
    /// The panes of an UltraDockManager, from the outermost to the innermost.
    /// </summary>
    public class DockableControlPanesCollection : IEnumerable<DockableControlPane>
    {
        private readonly List<DockableControlPane> _panes;

        internal DockableControlPanesCollection(List<DockableControlPane> panes)
        {
            _panes = panes;
        }

        /// <summary>
        /// The pane with a key, or null when there is none.
        /// </summary>
        public DockableControlPane this[string key]
        {
            get { return _panes.Find(pane => pane.Key == key); }
        }

        /// <summary>
        /// Enumerates the panes.
        /// </summary>
        public IEnumerator<DockableControlPane> GetEnumerator()
        {
            return _panes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
