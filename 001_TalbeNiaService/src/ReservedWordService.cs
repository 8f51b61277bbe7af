/*
 * Produces derived data entities and hands them to DisplayService: per-device send and receive
 * packet counts, their totals per device type, the number of devices of each type, and per-ID sums
 * of values across sender addresses. Packet events drive the counters. DeviceAdded drives the
 * device counts and opens a zero slot for the new address in every sum, and UpdateSumOfEntity
 * fills those slots. Initialize must run after the display frames exist, since it builds the set
 * of summed IDs from the gadgets' "#SUM_" protocol IDs.
 */
using System;
using System.Collections.Generic;

using TalbeNia.Shared;
using TalbeNia.Shared.Gadget;

namespace TalbeNia.Service
{
    public class ReservedWordService
    {
        //  EntityID(DataEntity.ID) 에 따라 합집합을 계산하는 딕셔너리
        //  - ID (즉, DataEntity.ID) 가 달라짐에 따라 선언하지 않고 딕셔너리로 구현함.
        //  - <EntityID, Dictionary<SenderAddresss,Value>> 형태로 관리됨
        private Dictionary<string, Dictionary<int, double>> _sumOfEntityValuesDictionary;

        public ReservedWordService()
        {
            _sumOfEntityValuesDictionary = new Dictionary<string, Dictionary<int, double>>();

            ServiceManager.CommunicationService.PacketReceived += new EventHandler<PacketReceivedEventArgs>(_communicator_PacketReceived);
            ServiceManager.DeviceUnitService.DeviceAdded += new EventHandler<DeviceAddedEventArgs>(DeviceUnitService_DeviceAdded);
        }

        /// <summary>
        ///  프로그램 실행 후 초기 Display 생성후 기본 DataEntity.ID를 _sumOfEntityValiabesDictionary에 추가함.
        /// </summary>
        public void Initialize()
        {
            //  기존정보 클리어
            foreach (Dictionary<int, double> _collectedValues in _sumOfEntityValuesDictionary.Values)
            {
                _collectedValues.Clear();
            }
            // Clearing drops every per-address slot too, so only devices announced after this call
            // take part in the sums.
            _sumOfEntityValuesDictionary.Clear();

            //  SumOfEntity 인 DataEntity(#SUM_로 시작하는)를 찾아 추가한다.
            string key;
            foreach (GadgetFrame tmpFrame in ServiceManager.DisplayService.Frames)
            {
                foreach (GadgetBase tmpGadget in tmpFrame.ChildGadgets)
                {
                    foreach (GadgetEntity tmpEntity in tmpGadget.GadgetEntities)
                    {
                        if (tmpEntity.DisplayID.ProtocolID.Contains("#SUM_"))
                        {
                            // Replace strips the prefix, so "#SUM_X" becomes key "X". A key that
                            // still holds "#", such as "#COMM_SND_X" from "#SUM_#COMM_SND_X", is
                            // skipped, because those totals come from GetSumValues in the packet
                            // handler.
                            key = tmpEntity.DisplayID.ProtocolID.Replace("#SUM_", "");
                            if ((!_sumOfEntityValuesDictionary.ContainsKey(key)) && (!key.Contains("#")))
                            {
                                _sumOfEntityValuesDictionary.Add(key, new Dictionary<int, double>());
                            }
                        }
                    }
                }
            }
        }

        private void DeviceUnitService_DeviceAdded(object sender, DeviceAddedEventArgs e)
        {
            UpdateDeviceTotalNum(e.Address, e.TimeStamp);
        }

        private void _communicator_PacketReceived(object sender, PacketReceivedEventArgs e)
        {
            int sa = e.SenderAddress;
            int da = e.DestAddress;

            //  _ServiceRoot 에 포함된 Device ID.
            //  SND, RCV 갯수를 본체 값으로 사용함.
            DeviceUnit tmpDeviceUnit;
            string id;
            if (ServiceManager.DeviceUnitService.HasDevice(sa))
            {
                tmpDeviceUnit = ServiceManager.DeviceUnitService.GetDeviceUnit(sa);
                tmpDeviceUnit.CommSNDNum += 1;

                // Convert.ToInt16 throws OverflowException for an address outside the short range;
                // address 5 gives the ID "#COMM_SND_5".
                id = "#COMM_SND_" + Convert.ToString(Convert.ToInt16(sa), 10);
                UpdateDataEntity(tmpDeviceUnit.CommSNDNum, sa, da,
                                 id, tmpDeviceUnit.DeviceType, e.TimeStamp);

                // The per-type total is read after the increment, so it includes this packet.
                UpdateDataEntity(ServiceManager.DeviceUnitService.GetSumValues(DeviceUnitValueType.CommunicationSent, tmpDeviceUnit.DeviceType),
                                 sa, da, "#SUM_#COMM_SND_" + tmpDeviceUnit.DeviceType, tmpDeviceUnit.DeviceType, e.TimeStamp);
            }
            // Runs independently of the sender branch, so a packet between two known devices
            // updates both.
            if (ServiceManager.DeviceUnitService.HasDevice(da))
            {
                tmpDeviceUnit = ServiceManager.DeviceUnitService.GetDeviceUnit(da);
                tmpDeviceUnit.CommRCVNum += 1;

                id = "#COMM_RCV_" + Convert.ToString(Convert.ToInt16(da), 10);
                UpdateDataEntity(tmpDeviceUnit.CommRCVNum, sa, da,
                                 id, tmpDeviceUnit.DeviceType, e.TimeStamp);

                UpdateDataEntity(ServiceManager.DeviceUnitService.GetSumValues(DeviceUnitValueType.CommunicationReceived, tmpDeviceUnit.DeviceType),
                                 sa, da, "#SUM_#COMM_RCV_" + tmpDeviceUnit.DeviceType, tmpDeviceUnit.DeviceType, e.TimeStamp);
            }
        }

        public void UpdateSumOfEntity(DataEntity dataEntity)
        {
            // IDs not collected by Initialize are ignored.
            if (_sumOfEntityValuesDictionary.ContainsKey(dataEntity.ID))
            {
                double doubleValue = 0;
                // TryParse leaves 0 when the data is not a number in the invariant format.
                Double.TryParse(Convert.ToString(dataEntity.Data), System.Globalization.NumberStyles.Any,
                                                 System.Globalization.NumberFormatInfo.InvariantInfo, out doubleValue);

                // Only an address that already has a slot, opened by UpdateDeviceTotalNum, is
                // stored and summed; otherwise this one entity's parsed value is published
                // unchanged under the sum ID.
                if (_sumOfEntityValuesDictionary[dataEntity.ID].ContainsKey(dataEntity.SenderAddress))
                {
                    _sumOfEntityValuesDictionary[dataEntity.ID][dataEntity.SenderAddress] = doubleValue;

                    doubleValue = 0;
                    foreach (double value in _sumOfEntityValuesDictionary[dataEntity.ID].Values)
                    {
                        double _temp = value;
                        String _str = _temp.ToString("0.#");
                        doubleValue += Convert.ToDouble(_str);
                    }
                }

                string id = "#SUM_" + dataEntity.ID;
                UpdateDataEntity(doubleValue, dataEntity.SenderAddress, 0, id, dataEntity.Name, dataEntity.TimeStamp);
            }
        }

        /// <summary>
        /// Publishes "#" plus each device type with the size of its group, then opens a zero slot
        /// for the new address in every summed ID. Dictionary.Add throws if that address already
        /// has a slot, so each address may be announced only once between Initialize calls.
        /// </summary>
        public void UpdateDeviceTotalNum(int senderAddress, DateTime timeStamp)
        {
            //  연결된 Device 갯수 계산.
            string id;
            int value;
            foreach (string deviceType in ServiceManager.DeviceUnitService.DeviceGroups.Keys)
            {
                id = "#" + deviceType;
                value = ServiceManager.DeviceUnitService.DeviceGroups[deviceType].Count;
                UpdateDataEntity(value, senderAddress, 0, id, deviceType, timeStamp);
            }

            //  기기가 접속된 상황이므로 소스번지 전송을 가감
            foreach (Dictionary<int, double> _collectedValues in _sumOfEntityValuesDictionary.Values)
            {
                _collectedValues.Add(senderAddress, 0);
            }
        }

        /// <summary>
        /// Builds a fresh DataEntity for each update and passes it to DisplayService.
        /// </summary>
        private void UpdateDataEntity(double data, int sa, int da, string id, string name, DateTime timeStamp)
        {
            DataEntity tmpDataEntity = new DataEntity();

            tmpDataEntity.Data = data;
            tmpDataEntity.SenderAddress = sa;
            tmpDataEntity.DestAddress = da;

            tmpDataEntity.ID = id;
            tmpDataEntity.Name = name;
            tmpDataEntity.TimeStamp = timeStamp;

            ServiceManager.DisplayService.UpdateDataEntity(tmpDataEntity);
        }
    }
}
