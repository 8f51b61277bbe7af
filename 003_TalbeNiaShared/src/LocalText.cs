using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace TalbeNia.Shared
{
    /// <summary>
    /// The program's texts in the UI language: Korean for a Korean UI culture, English otherwise.
    /// App texts are the window and message texts; domain texts are the names that rule files
    /// refer to by ResourceID.
    /// </summary>
    public class LocalText
    {
        private static LocalText _instance;

        private Dictionary<string, string> _appTexts;
        private Dictionary<string, string> _domainTexts;

        /// <summary>
        /// The tables are read on the first call, in the UI culture of that moment.
        /// </summary>
        public static LocalText GetInstance()
        {
            if (_instance == null)
            {
                _instance = new LocalText();
            }
            return _instance;
        }

        private LocalText()
        {
            string language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName == "ko" ? "ko" : "en";
            _appTexts = ReadTable("AppText." + language + ".xml");
            _domainTexts = ReadTable("DomainText." + language + ".xml");
        }

        /// <summary>
        /// A key with no text gives the key itself.
        /// </summary>
        public string GetAppText(string key)
        {
            return FindText(_appTexts, key);
        }

        public string GetDomainText(string resourceId)
        {
            return FindText(_domainTexts, resourceId);
        }

        private static string FindText(Dictionary<string, string> table, string key)
        {
            string text;
            return table.TryGetValue(key, out text) ? text : key;
        }

        /// <summary>
        /// Reads "Text" elements, each with a Key attribute, from the LocalData folder.
        /// </summary>
        private static Dictionary<string, string> ReadTable(string fileName)
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            XmlDocument document = new XmlDocument();
            document.Load(Application.StartupPath + "\\LocalData\\" + fileName);
            foreach (XmlElement text in document.DocumentElement.SelectNodes("Text"))
            {
                table[text.GetAttribute("Key")] = text.InnerText;
            }
            return table;
        }
    }
}
