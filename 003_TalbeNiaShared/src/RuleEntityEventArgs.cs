using System;

namespace TalbeNia.Shared
{
    /// <summary>
    /// Carries one rule read from the protocol file, such as an address range.
    /// </summary>
    public class RuleEntityEventArgs : EventArgs
    {
        private RuleEntity _ruleEntity;

        public RuleEntityEventArgs(RuleEntity ruleEntity)
        {
            _ruleEntity = ruleEntity;
        }

        public RuleEntity RuleEntity
        {
            get { return _ruleEntity; }
        }
    }
}
