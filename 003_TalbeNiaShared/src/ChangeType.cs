namespace TalbeNia.Shared
{
    /// <summary>
    /// Specifies what type of change met in a collection.
    /// </summary>
    public enum ChangeType
    {
        /// <summary>
        /// A new item is inserted or a new item is added.
        /// </summary>
        Added,

        /// <summary>
        /// An existing item is removed from the collection.
        /// </summary>
        Removed,

        /// <summary>
        /// The existing item is replaced with a new item.
        /// </summary>
        Replaced,

        /// <summary>
        /// The collection is cleared, all items are disposed.
        /// </summary>
        Cleared,

        /// <summary>
        /// Names the callers use for Added and Removed.
        /// </summary>
        Adding = Added,
        Removing = Removed
    }
}
