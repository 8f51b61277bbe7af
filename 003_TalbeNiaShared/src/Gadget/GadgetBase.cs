using System;
using System.Collections.Generic;
using System.Xml.XPath;

namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// A gadget of the display rule: a set of gadget entities keyed by device address and protocol
    /// ID, filled from the data entities routed to it.
    /// </summary>
    public abstract class GadgetBase
    {
        protected DisplayRuleParser _parser;
        protected Dictionary<DisplayKEY, GadgetEntity> _valueDictionary;
        /// <summary>
        /// Negative means no address is set for the gadget as a whole.
        /// </summary>
        protected int _deviceAddress = -1;
        private string _name;
        private GadgetFrame _parentFrame;

        /// <summary>
        /// Raised when the gadget's entities or rows change.
        /// </summary>
        public event EventHandler GadgetChanged;

        /// <summary>
        /// The parser stands on the gadget's element; its Name child gives the gadget's title. A
        /// gadget built in code has no parser.
        /// </summary>
        protected GadgetBase(DisplayRuleParser parser)
        {
            _parser = parser;
            _valueDictionary = new Dictionary<DisplayKEY, GadgetEntity>();
            XPathNavigator nameNavigator = parser != null ? parser.SelectSingleNode("ns:Name") : null;
            _name = nameNavigator != null ? DisplayRuleParser.GetLocalizedValueFromNameElement(nameNavigator) : string.Empty;
        }

        public string Name
        {
            get { return _name; }
        }

        public GadgetFrame ParentFrame
        {
            get { return _parentFrame; }
            set { _parentFrame = value; }
        }

        public virtual int DeviceAddress
        {
            get { return _deviceAddress; }
            set { _deviceAddress = value; }
        }

        public IEnumerable<GadgetEntity> GadgetEntities
        {
            get { return _valueDictionary.Values; }
        }

        /// <summary>
        /// Gives the entity of this key, if the gadget has one.
        /// </summary>
        public bool GetValueEntity(DisplayKEY key, out GadgetEntity entity)
        {
            return _valueDictionary.TryGetValue(key, out entity);
        }

        public void AddGadgetValueEntity(GadgetEntity entity)
        {
            _valueDictionary[entity.DisplayID] = entity;
        }

        /// <summary>
        /// Sets the value of the entity keyed by the sender and ID of data, or else of the entity
        /// keyed by the ID alone.
        /// </summary>
        public virtual void UpdateDataEntity(DataEntity data)
        {
            GadgetEntity entity;
            if (GetValueEntity(new DisplayKEY(data.SenderAddress, data.ID), out entity)
                || GetValueEntity(new DisplayKEY(-1, data.ID), out entity))
            {
                entity.ProtocolUnit = data.Unit;
                entity.Value = data.Data;
            }
        }

        /// <summary>
        /// Clears every entity's value.
        /// </summary>
        public virtual void ResetDataField()
        {
            foreach (GadgetEntity entity in _valueDictionary.Values)
            {
                entity.Value = null;
            }
        }

        /// <summary>
        /// A shallow copy; gadgets that can re-read their rule element build a fresh one instead.
        /// </summary>
        public virtual GadgetBase Clone()
        {
            return (GadgetBase)MemberwiseClone();
        }

        protected void OnGadgetChangedEvent()
        {
            if (GadgetChanged != null)
            {
                GadgetChanged(this, EventArgs.Empty);
            }
        }
    }
}
