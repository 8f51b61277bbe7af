// Part of the stand-in for the unavailable commercial control suite (written from the project's callers).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>An ordered list of items found by their unique key (tools, option sets, tabs, groups).</summary>
    public class KeyedList<T> : IEnumerable<T> where T : class
    {
        private readonly List<T> _items = new List<T>();
        private readonly Func<T, string> _keyOf;
        private readonly Action<T> _added;

        internal KeyedList(Func<T, string> keyOf, Action<T> added)
        {
            _keyOf = keyOf;
            _added = added;
        }

        /// <summary>
        /// An unknown key gives null in this stub, unlike Infragistics, where reading a missing key
        /// throws and Exists is the way to test for one.
        /// </summary>
        public T this[string key] => _items.Find(item => _keyOf(item) == key);

        public void Add(T item)
        {
            if (this[_keyOf(item)] != null)
            {
                throw new ArgumentException("The key '" + _keyOf(item) + "' is used already.", "item");
            }
            _items.Add(item);
            _added?.Invoke(item);
        }

        public void AddRange(T[] items) => Array.ForEach(items, Add);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The tools of a PopupMenuTool or RibbonGroup; a key the manager lacks yet is looked up when read.</summary>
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

        public void AddTool(string key)
        {
            ToolBase tool = Find(key);
            _entries.Add(tool == null ? (object)key : Own(tool));
            _changed?.Invoke();
        }

        public void Add(ToolBase tool)
        {
            _entries.Add(Own(tool));
            _changed?.Invoke();
        }

        public IEnumerator<ToolBase> GetEnumerator()
        {
            for (int index = 0; index < _entries.Count; index++)
            {
                if (_entries[index] is string key)
                {
                    _entries[index] = Own(Find(key) ?? throw new InvalidOperationException("The toolbars manager has no tool '" + key + "'."));
                }
                yield return (ToolBase)_entries[index];
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private ToolBase Find(string key) => _manager()?.Tools[key];

        /// <summary>
        /// Here one tool object serves every list, so Owner ends as the last PopupMenuTool to take
        /// it, while Infragistics places a separate instance of the tool in each list.
        /// </summary>
        private ToolBase Own(ToolBase tool)
        {
            tool.Owner = _owner ?? tool.Owner;
            return tool;
        }
    }
}
