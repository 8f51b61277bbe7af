/*
 * An immutable pair handed to ItemChanged handlers. ChangedItem is default(T) for Cleared, and for
 * Replaced it is the new item, not the one it displaced.
 */
using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// What changed in a NotificationCollection and the item it concerns.
    /// </summary>
    public class NotificationCollectionItemChangedEventArgs<T> : EventArgs
    {
        private ChangeType _changeType;
        private T _changedItem;

        public NotificationCollectionItemChangedEventArgs(ChangeType changeType, T changedItem)
        {
            _changeType = changeType;
            _changedItem = changedItem;
        }

        public ChangeType ChangeType
        {
            get { return _changeType; }
        }

        public T ChangedItem
        {
            get { return _changedItem; }
        }
    }
}
