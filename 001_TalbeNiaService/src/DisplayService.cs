using System;
using System.Collections.Generic;
using TalbeNia.Shared;
using TalbeNia.Shared.Gadget;

namespace TalbeNia.Service
{
    /// <summary>
    /// The display of the current project: the frames and gadgets of its display rule, plus the
    /// gadgets other parts build in code. Every received value is routed to them by its key.
    /// </summary>
    public class DisplayService
    {
        private NotificationCollection<FrameBase> _frames;
        private List<ContainerGadget> _containerGadgets;
        private ReservedWordService _reservedWordService;

        #region Events
        /// <summary>
        /// Raised when every frame of the display rule has been built.
        /// </summary>
        public event EventHandler ServiceStarted;
        /// <summary>
        /// Raised when the display rule is not valid.
        /// </summary>
        public event EventHandler StartFailed;
        /// <summary>
        /// Raised after a value has been routed to the gadgets.
        /// </summary>
        public event EventHandler<DataEntityEventArgs> DataEntityUpdated;
        #endregion

        public DisplayService()
        {
            _frames = new NotificationCollection<FrameBase>();
            _containerGadgets = new List<ContainerGadget>();
            _reservedWordService = new ReservedWordService();
            ServiceManager.CommunicationService.EntityReceived += new EventHandler<DataEntityEventArgs>(CommunicationService_EntityReceived);
        }

        public NotificationCollection<FrameBase> Frames
        {
            get { return _frames; }
        }

        /// <summary>
        /// Builds the frames of the display rule; ItemChanged tells of each frame, then of each of
        /// its gadgets.
        /// </summary>
        public bool Start(string displayRulePath)
        {
            Stop();

            DisplayRuleParser parser = new DisplayRuleParser();
            parser.GadgetFrameCreated += (sender, e) => _frames.Add(e.Content);
            parser.GadgetCreated += (sender, e) => e.Content.ParentFrame.ChildGadgets.Add(e.Content);
            if (!parser.Parse(displayRulePath))
            {
                if (StartFailed != null) StartFailed(this, EventArgs.Empty);
                return false;
            }

            _reservedWordService.Initialize();
            if (ServiceStarted != null) ServiceStarted(this, EventArgs.Empty);
            return true;
        }

        /// <summary>
        /// Drops the frames and the sums kept for them.
        /// </summary>
        public void Stop()
        {
            _frames.Clear();
            _reservedWordService.Initialize();
        }

        /// <summary>
        /// Gives the unit a row in every table gadget whose address range holds it.
        /// </summary>
        public void GenerateDeviceContent(DeviceUnit device)
        {
            foreach (GadgetBase gadget in AllGadgets())
            {
                ColumnTableGadget table = gadget as ColumnTableGadget;
                if (table != null) table.AddDeviceRow(device);
            }
        }

        /// <summary>
        /// The entities of every gadget that show a value of the unit at this address.
        /// </summary>
        public List<GadgetEntity> GetGadgetEntities(int address)
        {
            List<GadgetEntity> entities = new List<GadgetEntity>();
            foreach (GadgetBase gadget in AllGadgets())
            {
                foreach (GadgetEntity entity in gadget.GadgetEntities)
                {
                    if (entity.DisplayID.DeviceAddr == address) entities.Add(entity);
                }
            }
            return entities;
        }

        public void AddContainerGadget(ContainerGadget gadget)
        {
            _containerGadgets.Add(gadget);
        }

        /// <summary>
        /// Routes the value to every gadget, which takes it if it has an entity of its key.
        /// </summary>
        public void UpdateDataEntity(DataEntity dataEntity)
        {
            foreach (GadgetBase gadget in AllGadgets())
            {
                gadget.UpdateDataEntity(dataEntity);
            }

            if (DataEntityUpdated != null)
            {
                DataEntityUpdated(this, new DataEntityEventArgs(dataEntity));
            }
        }

        /// <summary>
        /// Clears the selection of every entity.
        /// </summary>
        public void ResetGadgetEntitySelectable()
        {
            foreach (GadgetBase gadget in AllGadgets())
            {
                foreach (GadgetEntity entity in gadget.GadgetEntities)
                {
                    entity.Selected = false;
                }
            }
        }

        private IEnumerable<GadgetBase> AllGadgets()
        {
            foreach (GadgetFrame frame in _frames)
            {
                foreach (GadgetBase gadget in frame.ChildGadgets)
                {
                    yield return gadget;
                }
            }
            foreach (ContainerGadget gadget in _containerGadgets)
            {
                yield return gadget;
            }
        }

        private void CommunicationService_EntityReceived(object sender, DataEntityEventArgs e)
        {
            UpdateDataEntity(e.DataEntity);
            _reservedWordService.UpdateSumOfEntity(e.DataEntity);
        }
    }
}
