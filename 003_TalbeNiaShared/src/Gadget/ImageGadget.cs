/*
 * Gadget that shows an image with value labels placed on it, both read from an XML display rule.
 * The constructor parses the current rule node through DisplayAnalyze into FactorInfo records,
 * then wraps each in a GadgetEntity keyed by DisplayKEY and registers it in the base dictionary,
 * skipping keys already there. Setting DeviceAddress rebuilds every entity for the new address.
 * UpdateDataEntity forwards incoming data to factors with the same protocol ID. Clone re-parses
 * from the saved root node.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Xml.XPath;

namespace TalbeNia.Shared.Gadget
{
    public class ImageGadget : GadgetBase
    {
        ArrayList _factorInfos;
        Image _image;
        XPathNavigator _rootXml;

        public ImageGadget(DisplayRuleParser parser)
            : base(parser)
        {
            // Saved before DisplayAnalyze moves the parser's CurrentNavigator onto each Factor
            // node; Clone restores it so the copy reads the same rule.
            _rootXml = parser.CurrentNavigator;
            _image = null;
            _factorInfos = new ArrayList();

            DisplayAnalyze();
            DisplayKEY key;
            GadgetEntity var;
            foreach (FactorInfo info in _factorInfos)
            {
                key = new DisplayKEY(info.DeviceAddr, info.ProtocolID);
                var = new GadgetEntity(key);
                info.Value = var;
                var.Name = info.Name;
                var.MultiValue = info.MultiValue;
                var.Type = MeasureConverter.ConvertToValueType(info.Type);
                var.DisplayUnit = MeasureConverter.ConvertToValueUnit(info.Unit);
                // Factors with the same key share the first registered entity in the dictionary,
                // though each factor still keeps its own entity in Value.
                if (!_valueDictionary.ContainsKey(key))
                {
                    _valueDictionary.Add(key, var);
                }
            }
            // Called only after every entity is registered.
            OnGadgetChangedEvent();
        }

        public override int DeviceAddress
        {
            get
            {
                return base.DeviceAddress;
            }
            set
            {
                base.DeviceAddress = value;
                // Clearing drops entities of the old address; every factor, including one given
                // its own Device attribute, is then moved to the new address.
                _valueDictionary.Clear();
                DisplayKEY key;
                GadgetEntity var;
                foreach (FactorInfo info in _factorInfos)
                {
                    info.DeviceAddr = _deviceAddress;
                    key = new DisplayKEY(info.DeviceAddr, info.ProtocolID);
                    var = new GadgetEntity(key);
                    info.Value = var;
                    var.Name = info.Name;
                    var.MultiValue = info.MultiValue;
                    var.Type = MeasureConverter.ConvertToValueType(info.Type);
                    var.DisplayUnit = MeasureConverter.ConvertToValueUnit(info.Unit);
                    if (!_valueDictionary.ContainsKey(key))
                    {
                        _valueDictionary.Add(key, var);
                    }
                }
            }
        }

        public Image DataSource
        {
            get { return _image; }
        }

        public ArrayList FactorInfos
        {
            get { return _factorInfos; }
        }

        public int ValueNum
        {
            get { return _factorInfos.Count; }
        }

        public override void UpdateDataEntity(DataEntity data)
        {
            base.UpdateDataEntity(data);
            foreach (FactorInfo factorInfo in _factorInfos)
            {
                // Matches on protocol ID only, so factors at other device addresses with that ID
                // are notified too.
                if (factorInfo.ProtocolID == data.ID) factorInfo.OnPropertyChanged();
            }
        }

        protected void DisplayAnalyze()
        {
            string file = _parser.CurrentNavigator.GetAttribute("ImgPath", "");
            // A missing or empty ImgPath, or a file that does not exist, leaves the image null;
            // factor parsing goes on either way.
            if (file != string.Empty && System.IO.File.Exists(file))
            {
                _image = Image.FromFile(file);
            }
            XPathNodeIterator factorIT = _parser.Select("./ns:Factor");
            XPathNodeIterator node;
            string labelName;
            FactorInfo var;
            foreach (XPathNavigator factorNU in factorIT)
            {
                _parser.CurrentNavigator = factorNU;
                node = _parser.Select("./ns:Name");
                node.MoveNext();
                labelName = DisplayRuleParser.GetLocalizedValueFromNameElement(node.Current);
                var = new FactorInfo(labelName);
                // Device is parsed as hexadecimal, e.g. "1A" gives 26; without it the gadget's own
                // address is used when non-negative, otherwise the FactorInfo default stays.
                if (factorNU.GetAttribute("Device", "") != string.Empty)
                {
                    var.DeviceAddr = Convert.ToInt32(factorNU.GetAttribute("Device", ""), 16);
                }
                else
                {
                    if (!(DeviceAddress < 0))
                    {
                        var.DeviceAddr = DeviceAddress;
                    }
                }
                var.ProtocolID = factorNU.GetAttribute("ProtocolID", "");
                node = _parser.Select("./ns:Value/ns:MultiValue");
                // Each Value child is optional; an absent one keeps the FactorInfo default.
                if (node.Count > 0)
                {
                    node.MoveNext();
                    var.MultiValue = Convert.ToInt16(node.Current.Value);
                }
                node = _parser.Select("./ns:Value/ns:Type");
                if (node.Count > 0)
                {
                    node.MoveNext();
                    var.Type = node.Current.Value;
                }
                node = _parser.Select("./ns:Value/ns:Unit");
                if (node.Count > 0)
                {
                    node.MoveNext();
                    var.Unit = node.Current.Value;
                }
                // Both location attributes must hold decimal integers in 16-bit range, since
                // Convert.ToInt16 throws otherwise.
                var.LocationX = Convert.ToInt16(factorNU.GetAttribute("LocationX", ""));
                var.LocationY = Convert.ToInt16(factorNU.GetAttribute("LocationY", ""));
                _factorInfos.Add(var);
            }
        }

        public override GadgetBase Clone()
        {
            // Points the shared parser back at the saved root so the new gadget's constructor
            // parses the same rule.
            _parser.CurrentNavigator = _rootXml;
            ImageGadget newOne = new ImageGadget(_parser);
            newOne.ParentFrame = ParentFrame;
            return newOne;
        }
    }
}
