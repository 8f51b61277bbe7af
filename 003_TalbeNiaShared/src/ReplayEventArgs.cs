using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// An action taken on the replay controls.
    /// </summary>
    public class ReplayEventArgs : EventArgs
    {
        private ReplayActionType _actionType;

        public ReplayEventArgs(ReplayActionType actionType)
        {
            _actionType = actionType;
        }

        public ReplayActionType ActionType
        {
            get { return _actionType; }
        }
    }
}
