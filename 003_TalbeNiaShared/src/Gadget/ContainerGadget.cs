namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// A gadget built in code rather than from the display rule: its owner adds the entities, and
    /// the display service fills them like any other gadget's.
    /// </summary>
    public class ContainerGadget : GadgetBase
    {
        public ContainerGadget()
            : base(null)
        {
        }

        /// <summary>
        /// Drops every entity.
        /// </summary>
        public void Initialize()
        {
            _valueDictionary.Clear();
        }
    }
}
