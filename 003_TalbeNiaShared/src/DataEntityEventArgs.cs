/*
 * Holds a DataEntity that the constructor sets once; the read-only property hands that same
 * reference to each handler.
 */
using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Carries one decoded value.
    /// </summary>
    public class DataEntityEventArgs : EventArgs
    {
        private DataEntity _dataEntity;

        public DataEntityEventArgs(DataEntity dataEntity)
        {
            _dataEntity = dataEntity;
        }

        public DataEntity DataEntity
        {
            get { return _dataEntity; }
        }
    }
}
