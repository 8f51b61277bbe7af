using System.Collections.Generic;

namespace TalbeNia.Shared
{
    /// <summary>
    /// One unit found on the bus, with its packet counters and the gadget entities that show it.
    /// </summary>
    public class DeviceUnit
    {
        private int _address;
        private int _deviceMinValue;
        private string _deviceType;
        private int _commSNDNum;
        private int _commRCVNum;
        private List<GadgetEntity> _gadgetEntities;

        /// <summary>
        /// deviceMinValue is the lowest address of the unit's category.
        /// </summary>
        public DeviceUnit(int address, int deviceMinValue, string deviceType)
        {
            _address = address;
            _deviceMinValue = deviceMinValue;
            _deviceType = deviceType;
            _gadgetEntities = new List<GadgetEntity>();
        }

        public int Address
        {
            get { return _address; }
        }

        /// <summary>
        /// The address within its category, e.g. outdoor unit 201 in range 200..203 is 1.
        /// </summary>
        public int UserAddress
        {
            get { return _address - _deviceMinValue; }
        }

        public string DeviceType
        {
            get { return _deviceType; }
        }

        /// <summary>
        /// Packets this unit sent.
        /// </summary>
        public int CommSNDNum
        {
            get { return _commSNDNum; }
            set { _commSNDNum = value; }
        }

        /// <summary>
        /// Packets addressed to this unit.
        /// </summary>
        public int CommRCVNum
        {
            get { return _commRCVNum; }
            set { _commRCVNum = value; }
        }

        public List<GadgetEntity> GadgetEntities
        {
            get { return _gadgetEntities; }
            set { _gadgetEntities = value; }
        }
    }
}
