/*
 * Keeps the latest entity of each protocol value for every outdoor unit heard on the link, and
 * ignores other device types. The entries are keyed and ordered by sender address. Each newer
 * entity of an ID replaces the older one. The store is emptied whenever the service manager enters
 * Ready, which the communication service does before opening any serial link or replay, so units
 * of an earlier link do not linger.
 */
using System;
using System.Collections.Generic;
using TalbeNia.Shared;

namespace TalbeNia.Service
{
    /// <summary>
    /// The latest values of each outdoor unit, for the reports.
    /// </summary>
    public class ReportDataService
    {
        /// <summary>
        /// The protocol value of an outdoor unit's capacity.
        /// </summary>
        private const string CapacityID = "OCAP";

        private SortedDictionary<int, ReportOutdoorData> _outdoorData = new SortedDictionary<int, ReportOutdoorData>();

        public ReportDataService()
        {
            ServiceManager.ServiceStateChanged += new EventHandler<ServiceStateEventArgs>(ServiceManager_ServiceStateChanged);
            ServiceManager.CommunicationService.EntityReceived += new EventHandler<DataEntityEventArgs>(CommunicationService_EntityReceived);
        }

        public int TotalOutdoor
        {
            get { return _outdoorData.Count; }
        }

        /// <summary>
        /// One entry an outdoor unit, in address order.
        /// </summary>
        public IEnumerable<ReportOutdoorData> ReportOutdoorData
        {
            get { return _outdoorData.Values; }
        }

        /// <summary>
        /// The capacity of all outdoor units together.
        /// </summary>
        public double GetCompCapacity()
        {
            double capacity = 0;
            foreach (ReportOutdoorData outdoor in _outdoorData.Values)
            {
                DataEntity value;
                // Units without an OCAP value add nothing, so with none the sum is 0; units
                // reporting 10 and 12 give 22.
                if (outdoor.Values.TryGetValue(CapacityID, out value)) capacity += Convert.ToDouble(value.Data);
            }
            return capacity;
        }

        private void ServiceManager_ServiceStateChanged(object sender, ServiceStateEventArgs e)
        {
            if (e.State == ServiceState.Ready)
            {
                _outdoorData.Clear();
            }
        }

        private void CommunicationService_EntityReceived(object sender, DataEntityEventArgs e)
        {
            DataEntity entity = e.DataEntity;
            if (entity.DeviceType != "OutdoorUnit") return;

            // A unit's entry is made the first time any of its values arrives.
            if (!_outdoorData.ContainsKey(entity.SenderAddress))
            {
                _outdoorData.Add(entity.SenderAddress, new ReportOutdoorData(entity.SenderAddress));
            }
            _outdoorData[entity.SenderAddress].Values[entity.ID] = entity;
        }
    }
}
