using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Carries the gadget entity that changed.
    /// </summary>
    public class GagetEntityEventArgs : EventArgs
    {
        private GadgetEntity _value;

        public GagetEntityEventArgs(GadgetEntity value)
        {
            _value = value;
        }

        public GadgetEntity Value
        {
            get { return _value; }
        }
    }
}
