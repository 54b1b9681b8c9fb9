namespace MideRel.Appsflyer
{
    public class AppsflyerConversionData
    {
        public AppsflyerConversionData(string rawConversionData, string error)
        {
            RawConversionData = rawConversionData;
            Error = error;
        }

        public string RawConversionData { get; private set; }

        public string Error { get; private set; }

        public bool IsError
        {
            get { return !string.IsNullOrEmpty(Error); }
        }
    }
}
