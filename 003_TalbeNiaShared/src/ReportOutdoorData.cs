using System.Collections.Generic;

namespace TalbeNia.Shared
{
    /// <summary>
    /// The latest received values of one outdoor unit, by protocol value ID.
    /// </summary>
    public class ReportOutdoorData
    {
        private int _outdoorAddr;
        private Dictionary<string, DataEntity> _values = new Dictionary<string, DataEntity>();

        public ReportOutdoorData(int outdoorAddr)
        {
            _outdoorAddr = outdoorAddr;
        }

        public int OutdoorAddr
        {
            get { return _outdoorAddr; }
        }

        public Dictionary<string, DataEntity> Values
        {
            get { return _values; }
        }
    }
}
