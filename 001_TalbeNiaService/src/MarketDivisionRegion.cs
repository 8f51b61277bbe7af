namespace TalbeNia.Service
{
    /// <summary>
    /// One market that projects are made for.
    /// </summary>
    public class MarketDivisionRegion
    {
        private string _key;

        public MarketDivisionRegion(string key)
        {
            _key = key;
        }

        public string Key
        {
            get { return _key; }
        }
    }
}
