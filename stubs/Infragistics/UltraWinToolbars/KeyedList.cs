// Part of the stand-in for the unavailable commercial WinForms control suite (written from the project's callers).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Infragistics.Win.UltraWinToolbars
{
    /// <summary>
    /// An ordered list of items found by their unique key (tools, option sets, tabs, groups).
    /// </summary>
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
        /// The item with a key, or null when there is none.
        /// </summary>
        public T this[string key]
        {
            get { return _items.Find(item => _keyOf(item) == key); }
        }

        /// <summary>
        /// Adds an item; its key must not be taken.
        /// </summary>
        public void Add(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (this[_keyOf(item)] != null)
            {
                throw new ArgumentException("The key '" + _keyOf(item) + "' is already used.", "item");
            }
            _items.Add(item);
            if (_added != null)
            {
                _added(item);
            }
        }

        /// <summary>
        /// Adds items in order.
        /// </summary>
        public void AddRange(T[] items)
        {
            foreach (T item in items)
            {
                Add(item);
            }
        }

        /// <summary>
        /// Enumerates the items in the order added.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
