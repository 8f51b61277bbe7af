using System.Data;

namespace TalbeNia.Service
{
    /// <summary>
    /// The tables of the error history read from the outdoor units.
    /// </summary>
    public class ErrorHistoryDataSet : DataSet
    {
        /// <summary>
        /// One outdoor unit's error records, a row a record; DeviceErrorHistoryService adds the
        /// columns.
        /// </summary>
        public class OutdoorErrorDataTable : DataTable
        {
            public OutdoorErrorDataTable()
                : base("OutdoorError")
            {
            }
        }
    }
}
