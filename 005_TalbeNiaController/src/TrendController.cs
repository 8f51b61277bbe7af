namespace TalbeNia.Controller
{
    /// <summary>
    /// The trend graphs of the main window. No trend graph is made yet, so it only knows its
    /// window; the layout manager saves and restores the window's panes with it.
    /// </summary>
    public class TrendController
    {
        private TalbeNia.View.MainFrame _mainFrame;

        public TrendController(TalbeNia.View.MainFrame mainFrame)
        {
            _mainFrame = mainFrame;
        }
    }
}
