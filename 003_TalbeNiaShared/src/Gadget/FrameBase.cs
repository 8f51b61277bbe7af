namespace TalbeNia.Shared.Gadget
{
    /// <summary>
    /// A window of the display: the key of its pane and its title.
    /// </summary>
    public class FrameBase
    {
        protected string _id;
        protected string _title;

        public string ID
        {
            get { return _id; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
    }
}
