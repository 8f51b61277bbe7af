using System;
using System.Collections.Generic;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Whether refrigerant detection runs, with its factors: factor name to value ID.
    /// </summary>
    public class RefrigerantFactorEventArgs : EventArgs
    {
        private bool _run;
        private Dictionary<string, string> _refrigerantFactor;

        public RefrigerantFactorEventArgs(bool run, Dictionary<string, string> refrigerantFactor)
        {
            _run = run;
            _refrigerantFactor = refrigerantFactor;
        }

        public bool Run
        {
            get { return _run; }
        }

        public Dictionary<string, string> RefrigerantFactor
        {
            get { return _refrigerantFactor; }
        }
    }
}
