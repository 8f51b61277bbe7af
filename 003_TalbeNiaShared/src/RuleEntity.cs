/*
 * Tree node for parsed rules: a name, an untyped value, named attributes and named child rules.
 * Both dictionaries are created on first access, so reading either property never returns null;
 * keys are unique, so calling Add with a name already present throws.
 */
using System;
using System.Collections.Generic;

namespace TalbeNia.Shared
{
    public class RuleEntity
    {
        Dictionary<string, Object> _attributes;

        public Dictionary<string, Object> Attributes
        {
            get
            {
                if (_attributes == null)
                {
                    _attributes = new Dictionary<string, object>();
                }
                return _attributes;
            }
        }
        Dictionary<string, RuleEntity> _childRules;

        public Dictionary<string, RuleEntity> ChildRules
        {
            get
            {
                if (_childRules == null)
                {
                    _childRules = new Dictionary<string, RuleEntity>();
                }
                return _childRules;
            }
        }
        public String Name;
        public Object Value;

        public RuleEntity(string name)
        {
            Name = name;
        }
    }
}
