using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Carries one flag, such as a run or stop state.
    /// </summary>
    public class BoolEventArgs : EventArgs
    {
        private bool _boolean;

        public BoolEventArgs(bool boolean)
        {
            _boolean = boolean;
        }

        public bool Boolean
        {
            get { return _boolean; }
        }
    }
}
