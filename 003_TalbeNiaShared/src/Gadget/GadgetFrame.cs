using System;
using System.Xml.XPath;

namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// A "GadgetFrame" element of the display rule: its ID, designed size and child gadgets.
    /// </summary>
    public class GadgetFrame : FrameBase
    {
        private int _width;
        private int _height;
        private object _referenceFrameUI;
        private NotificationCollection<GadgetBase> _childGadgets;

        /// <summary>
        /// Reads the ID, Width and Height attributes of the element the parser stands on.
        /// </summary>
        public GadgetFrame(DisplayRuleParser parser)
        {
            XPathNavigator navigator = parser.CurrentNavigator;
            _id = navigator.GetAttribute("ID", "");
            _width = Convert.ToInt32(navigator.GetAttribute("Width", ""));
            _height = Convert.ToInt32(navigator.GetAttribute("Height", ""));
            _childGadgets = new NotificationCollection<GadgetBase>();
        }

        public int Width
        {
            get { return _width; }
        }

        public int Height
        {
            get { return _height; }
        }

        /// <summary>
        /// The UI element that shows this frame.
        /// </summary>
        public object ReferenceFrameUI
        {
            get { return _referenceFrameUI; }
            set { _referenceFrameUI = value; }
        }

        public NotificationCollection<GadgetBase> ChildGadgets
        {
            get { return _childGadgets; }
        }
    }
}
