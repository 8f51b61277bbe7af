using System.Collections.Generic;
using System.Threading;
using System.Xml;

namespace TalbeNia.Service
{
    /// <summary>
    /// One project, read from its .dvp file: a Project element with the key, category, rule files
    /// and test-run support as attributes, Region children naming its markets and Locale children
    /// naming it in each language.
    /// </summary>
    public class Project
    {
        private string _key;
        private string _category;
        private string _regionalName;
        private string _protocolRulePath;
        private string _displayRulePath;
        private bool _isTestRunSupport;
        private List<string> _regionKeys = new List<string>();

        /// <summary>
        /// The rule file paths in the .dvp are relative to startupPath.
        /// </summary>
        public static Project Parse(string startupPath, string dvpPath)
        {
            XmlDocument document = new XmlDocument();
            document.Load(dvpPath);
            XmlElement root = document.DocumentElement;

            Project project = new Project();
            project._key = root.GetAttribute("Key");
            project._category = root.GetAttribute("Category");
            project._protocolRulePath = startupPath + "\\" + root.GetAttribute("ProtocolRule");
            project._displayRulePath = startupPath + "\\" + root.GetAttribute("DisplayRule");
            project._isTestRunSupport = root.GetAttribute("TestRunSupport") == "true";
            foreach (XmlElement region in root.SelectNodes("Region"))
            {
                project._regionKeys.Add(region.GetAttribute("Key"));
            }

            // The name in the UI language, else the English one.
            string language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            XmlElement locale = (XmlElement)(root.SelectSingleNode("Locale[@Language='" + language + "']")
                                             ?? root.SelectSingleNode("Locale[@Language='en']"));
            project._regionalName = locale.GetAttribute("Name");
            return project;
        }

        public string Key
        {
            get { return _key; }
        }

        public string Category
        {
            get { return _category; }
        }

        /// <summary>
        /// The project's name in the UI language.
        /// </summary>
        public string RegionalName
        {
            get { return _regionalName; }
        }

        public List<string> RegionKeys
        {
            get { return _regionKeys; }
        }

        public string ProtocolRulePath
        {
            get { return _protocolRulePath; }
        }

        public string DisplayRulePath
        {
            get { return _displayRulePath; }
        }

        public bool IsTestRunSupport
        {
            get { return _isTestRunSupport; }
        }
    }
}
