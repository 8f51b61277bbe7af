/*
 * Keeps every device seen on the bus, keyed by sender address and grouped by device type, along
 * with the device-category rules received from the communication service. The first entity from an
 * unknown sender address creates a DeviceUnit using the "Min" value from its type's category rule,
 * fetches its display content and gadget entities, and raises DeviceAdded. When ServiceManager
 * reports Ready, devices, groups and rules are all cleared, so rules must be received again before
 * new devices can be created.
 */
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.XPath;

using TalbeNia.Shared;

namespace TalbeNia.Service
{
    public class DeviceUnitService
    {
        //  Device Unit (Indoor Unit, Like a Controller, etc) 관리 컬렉션
        private Dictionary<int, DeviceUnit> _devices;
        public event EventHandler<DeviceAddedEventArgs> DeviceAdded;
        private Dictionary<string, List<DeviceUnit>> _deviceGroups;

        /// <summary>
        /// Root of the category rules: each received rule becomes a child keyed by its
        /// DeviceCategory attribute, and CreateDeviceUnit reads that child's "Min" value.
        /// </summary>
        private RuleEntity _deviceCategory = new RuleEntity("DeviceCategoryRoot");
        private Dictionary<int, string> _deviceRange;
        private XPathNavigator _navigator;

        public Dictionary<int, string> DeviceRange
        {
            get { return _deviceRange; }
        }

        public Dictionary<int, DeviceUnit> Devices
        {
            get
            {
                return _devices;
            }
        }

        public DeviceUnitService()
        {
            _devices = new Dictionary<int, DeviceUnit>();
            _deviceGroups = new Dictionary<string, List<DeviceUnit>>();

            ServiceManager.ServiceStateChanged += new EventHandler<ServiceStateEventArgs>(ServiceManager_ServiceStateChanged);
            ServiceManager.CommunicationService.EntityReceived += new EventHandler<DataEntityEventArgs>(CommunicationService_EntityReceived);
            ServiceManager.CommunicationService.RuleReceived += new EventHandler<RuleEntityEventArgs>(CommunicationService_RuleReceived);
        }

        private void ServiceManager_ServiceStateChanged(object sender, ServiceStateEventArgs e)
        {
            if (e.State == ServiceState.Ready)
            {
                Initialize();
            }
        }

        /// <summary>
        /// Held by CreateDeviceUnit while it adds to the device dictionary and the groups.
        /// </summary>
        internal object DevicesLock = new object();

        public void Initialize()
        {
            _deviceGroups.Clear();
            _devices.Clear();
            _deviceCategory.Attributes.Clear();
            _deviceCategory.ChildRules.Clear();
        }

        public void RegisterGadgetEntity(GadgetEntity newGadget)
        {
            newGadget.ValueChanged += new EventHandler<GagetEntityEventArgs>(newGadget_ValueChanged);
        }

        /// <summary>
        /// Uses the dictionary indexer, so an unknown address throws KeyNotFoundException; callers
        /// check HasDevice first.
        /// </summary>
        public DeviceUnit GetDeviceUnit(int address)
        {
            return _devices[address];
        }

        /// <summary>
        /// Returns null rather than an empty list for a type with no devices.
        /// </summary>
        public List<DeviceUnit> GetDeviceGroup(String deviceName)
        {
            if (_deviceGroups.ContainsKey(deviceName))
            {
                return _deviceGroups[deviceName];
            }
            return null;
        }

        /// <summary>
        /// The communication cases sum the per-device counters of the type's group; for example,
        /// two devices with CommSNDNum 3 and 5 give 8. Both device-number cases return the group's
        /// size. An unknown device type throws KeyNotFoundException, and any other value type
        /// returns 0.
        /// </summary>
        public double GetSumValues(DeviceUnitValueType valueType, string deviceType)
        {
            double resultValue = 0;

            switch (valueType)
            {
                case DeviceUnitValueType.CommunicationReceived:
                    foreach (DeviceUnit deviceUnit in _deviceGroups[deviceType])
                    {
                        resultValue += deviceUnit.CommRCVNum;
                    }
                    break;

                case DeviceUnitValueType.CommunicationSent:
                    foreach (DeviceUnit deviceUnit in _deviceGroups[deviceType])
                    {
                        resultValue += deviceUnit.CommSNDNum;
                    }
                    break;

                case DeviceUnitValueType.DeviceBottomNum:
                    resultValue = _deviceGroups[deviceType].Count;
                    break;

                case DeviceUnitValueType.DeviceTopNum:
                    resultValue = _deviceGroups[deviceType].Count;
                    break;
            }
            return resultValue;
        }

        public Dictionary<string, List<DeviceUnit>> DeviceGroups
        {
            get
            {
                return _deviceGroups;
            }
        }

        public bool HasDevice(int address)
        {
            return _devices.ContainsKey(address);
        }

        public void CreateDeviceUnit(DataEntity dataEntity)
        {
            lock (DevicesLock)
            {
                string deviceType = dataEntity.DeviceType;
                // The device type's category rule and its Min child must already have arrived
                // through RuleReceived.
                int deviceMinValue = (int)_deviceCategory.ChildRules[deviceType].ChildRules["Min"].Value;

               DeviceUnit tmpDevice = new DeviceUnit(dataEntity.SenderAddress, deviceMinValue, deviceType);

                ServiceManager.DisplayService.GenerateDeviceContent(tmpDevice); //Device에 대한 디스플레이를 업데이트 함.
                StoreGadgetEntity(tmpDevice);

                // Dictionary.Add throws ArgumentException if the address is already registered.
                _devices.Add(dataEntity.SenderAddress, tmpDevice);

                // Groups are created on first use, so DeviceGroups lists only types that have at
                // least one device.
                if (!_deviceGroups.ContainsKey(deviceType))
                    _deviceGroups.Add(deviceType, new List<DeviceUnit>());
                _deviceGroups[deviceType].Add(tmpDevice);

            }
        }

        private void StoreGadgetEntity(DeviceUnit thisDevice)
        {
            thisDevice.GadgetEntities = ServiceManager.DisplayService.GetGadgetEntities(thisDevice.Address);
        }

        private void newGadget_ValueChanged(object sender, GagetEntityEventArgs e)
        {
            if (e.Value.Address > 0)
            {
            }
        }

        private void CommunicationService_EntityReceived(object sender, DataEntityEventArgs e)
        {
            // DeviceAdded is raised only for the first entity from an address; later entities from
            // that address are ignored here.
            if (!HasDevice(e.DataEntity.SenderAddress)) //처음 인식되는 SA
            {
                CreateDeviceUnit(e.DataEntity);
                if (DeviceAdded != null) DeviceAdded(this, new DeviceAddedEventArgs(e.DataEntity.SenderAddress, e.DataEntity.TimeStamp));
            }
        }
        
        private void CommunicationService_RuleReceived(object sender, RuleEntityEventArgs e)
        {
            // The DeviceCategory attribute must match the DeviceType of the entities that
            // CreateDeviceUnit later looks up.
            _deviceCategory.ChildRules.Add((String)e.RuleEntity.Attributes["DeviceCategory"], e.RuleEntity);
        }
    }
}
