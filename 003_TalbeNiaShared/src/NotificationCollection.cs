/*
 * Wraps Collection<T> so that every change made through Add, Insert, Remove, the indexer setter or
 * Clear goes through one of the four overrides below. Each override first changes the list and
 * then raises ItemChanged, so handlers already see the new contents.
 */
using System;
using System.Collections.ObjectModel;

namespace TalbeNia.Shared
{
    /// <summary>
    /// A list that raises ItemChanged after each item is added, removed or replaced and after it is
    /// cleared.
    /// </summary>
    public class NotificationCollection<T> : Collection<T>
    {
        public event EventHandler<NotificationCollectionItemChangedEventArgs<T>> ItemChanged;

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnItemChanged(ChangeType.Added, item);
        }

        protected override void RemoveItem(int index)
        {
            // Read before the base removal, because afterwards the index holds the next item or is
            // out of range.
            T item = this[index];
            base.RemoveItem(index);
            OnItemChanged(ChangeType.Removed, item);
        }

        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            OnItemChanged(ChangeType.Replaced, item);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // Clear concerns no single item, so handlers get default(T), which is null for
            // reference types.
            OnItemChanged(ChangeType.Cleared, default(T));
        }

        private void OnItemChanged(ChangeType changeType, T item)
        {
            if (ItemChanged != null)
            {
                ItemChanged(this, new NotificationCollectionItemChangedEventArgs<T>(changeType, item));
            }
        }
    }
}
