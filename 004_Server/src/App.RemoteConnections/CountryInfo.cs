/*
 * Both values are set only through the constructor and cannot change afterwards, so an instance
 * can be shared freely.
 */
namespace App.RemoteConnections {
    // A country: its code and its name.
    public class CountryInfo {
        public CountryInfo(string countryCode, string countryName) {
            this.CountryCode = countryCode;
            this.CountryName = countryName;
        }
        public string CountryCode { get; private set; }
        public string CountryName { get; private set; }
    }
}
