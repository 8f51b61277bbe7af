// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// The tools placed in a PopupMenuTool or a RibbonGroup. A key added before the manager holds
    /// that tool is looked up when the list is first read.
    /// </summary>
    public class ToolList : IEnumerable<ToolBase>
    {
        private readonly List<object> _entries = new List<object>();
        private readonly Func<UltraToolbarsManager> _manager;
        private readonly PopupMenuTool _owner;
        private readonly Action _changed;

        internal ToolList(Func<UltraToolbarsManager> manager, PopupMenuTool owner, Action changed)
        {
            _manager = manager;
            _owner = owner;
            _changed = changed;
        }

        /// <summary>
        /// Places the manager's tool of this key.
        /// </summary>
        public void AddTool(string key)
        {
            ToolBase tool = Find(key);
            _entries.Add(tool != null ? (object)Own(tool) : key);
            OnChanged();
        }

        /// <summary>
        /// Places a tool.
        /// </summary>
        public void Add(ToolBase tool)
        {
            if (tool == null)
            {
                throw new ArgumentNullException("tool");
            }
            _entries.Add(Own(tool));
            OnChanged();
        }

        /// <summary>
        /// Enumerates the tools in the order placed.
        /// </summary>
        public IEnumerator<ToolBase> GetEnumerator()
        {
            for (int index = 0; index < _entries.Count; index++)
            {
                string key = _entries[index] as string;
                if (key != null)
                {
                    ToolBase tool = Find(key);
                    if (tool == null)
                    {
                        throw new InvalidOperationException("The toolbars manager has no tool with the key '" + key + "'.");
                    }
                    _entries[index] = Own(tool);
                }
                yield return (ToolBase)_entries[index];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private ToolBase Find(string key)
        {
            UltraToolbarsManager manager = _manager();
            return manager == null ? null : manager.Tools[key];
        }

        private ToolBase Own(ToolBase tool)
        {
            if (_owner != null)
            {
                tool.Owner = _owner;
            }
            return tool;
        }

        private void OnChanged()
        {
            if (_changed != null)
            {
                _changed();
            }
        }
    }
}
