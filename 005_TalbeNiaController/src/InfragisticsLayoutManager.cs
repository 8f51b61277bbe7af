using System;
using System.IO;
using System.Linq;
using TalbeNia.Service;
using TalbeNia.Shared;
using TalbeNia.View;

namespace TalbeNia.Controller
{
    /// <summary>
    /// Keeps the layout of the main window's panes per project in the setting folder: the user's
    /// layout, and the default one the panes had when they were built.
    /// </summary>
    public static class InfragisticsLayoutManager
    {
        /// <summary>
        /// The project whose panes the window shows; null before any were built.
        /// </summary>
        private static string _panesProjectKey;

        /// <summary>
        /// Saves the layout of the panes shown, under the project they were built for.
        /// </summary>
        public static void SaveLayout(MainFrame mainFrame, TrendController trendController)
        {
            if (_panesProjectKey != null && mainFrame._ultraDockManager.ControlPanes.Cast<object>().Any())
            {
                mainFrame._ultraDockManager.SaveAsXml(LayoutPath(_panesProjectKey, false));
            }
        }

        /// <summary>
        /// Keeps the layout of the current project's panes, just built, as its default, then
        /// restores the layout saved for it, if any.
        /// </summary>
        public static void OpenLayout(TrendController trendController, MainFrame mainFrame)
        {
            _panesProjectKey = ServiceManager.CurrentProject.Key;
            mainFrame._ultraDockManager.SaveAsXml(LayoutPath(_panesProjectKey, true));
            if (File.Exists(LayoutPath(_panesProjectKey, false)))
            {
                mainFrame._ultraDockManager.LoadFromXml(LayoutPath(_panesProjectKey, false));
            }
        }

        /// <summary>
        /// Puts the default layout of the panes shown back and forgets the saved one.
        /// </summary>
        public static void Reset(MainFrame mainFrame, TrendController trendController)
        {
            if (_panesProjectKey != null)
            {
                mainFrame._ultraDockManager.LoadFromXml(LayoutPath(_panesProjectKey, true));
                File.Delete(LayoutPath(_panesProjectKey, false));
            }
        }

        private static string LayoutPath(string projectKey, bool isDefault)
        {
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + FilePathName.settingDirectory;
            Directory.CreateDirectory(folder);
            return folder + "\\" + projectKey + (isDefault ? ".default" : "") + ".layout.xml";
        }
    }
}
