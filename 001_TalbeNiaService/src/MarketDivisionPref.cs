using System.Collections.Generic;
using System.Xml;

namespace TalbeNia.Service
{
    /// <summary>
    /// The markets of MarketDivisionInfo.xml: a MarketDivision element whose Current attribute
    /// names the current market, with a Region child for each market.
    /// </summary>
    public class MarketDivisionPref
    {
        private List<MarketDivisionRegion> _regions = new List<MarketDivisionRegion>();
        private string _currentKey;

        public static MarketDivisionPref Read(string xmlPath)
        {
            XmlDocument document = new XmlDocument();
            document.Load(xmlPath);

            MarketDivisionPref pref = new MarketDivisionPref();
            pref._currentKey = document.DocumentElement.GetAttribute("Current");
            foreach (XmlElement region in document.DocumentElement.SelectNodes("Region"))
            {
                pref._regions.Add(new MarketDivisionRegion(region.GetAttribute("Key")));
            }
            return pref;
        }

        /// <summary>
        /// The region named current, or null if no region has that key.
        /// </summary>
        public MarketDivisionRegion GetCurrentRegion()
        {
            return _regions.Find(region => region.Key == _currentKey);
        }
    }
}
