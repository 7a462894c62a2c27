/*
 * Checks the country catalog. Its first entry has an empty code, and every later entry has a
 * two-letter code. Name-to-code and code-to-name lookups ignore case and return an empty string
 * for null or unknown input.
 */
using System.Linq;
using App.RemoteConnections;
using Xunit;

namespace Tests.Catalogs
{
    public class CountryCatalogTests
    {
        [Fact]
        public void CatalogListsEveryCountryWithItsCodeAfterAnEmptyEntry()
        {
            CountryInfo first = CountryCatalog.AllCountries[0];
            Assert.Equal(string.Empty, first.CountryCode);
            Assert.Equal(247, CountryCatalog.AllCountries.Count);
            Assert.All(CountryCatalog.AllCountries.Skip(1), country => Assert.Equal(2, country.CountryCode.Length));
            Assert.Equal(247, CountryCatalog.AllCountries.Select(country => country.CountryCode).Distinct().Count());
            Assert.Equal("DE", CountryCatalog.CodeForName(ConnectionDefaults.CountryGermany));
            Assert.Equal(ConnectionDefaults.CountryJapan, CountryCatalog.NameForCode("JP"));
        }

        [Fact]
        public void LookupsIgnoreCase()
        {
            // "SWITZERLAND" in upper case still finds "CH".
            Assert.Equal("CH", CountryCatalog.CodeForName("SWITZERLAND"));
            Assert.Equal(ConnectionDefaults.CountryCanada, CountryCatalog.NameForCode("ca"));
        }

        /// <summary>
        /// Both null and an unmatched name are run through both lookups, and each must give an
        /// empty string rather than null or an exception.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("Atlantis")]
        public void UnknownOrEmptyInputGivesAnEmptyString(string input)
        {
            Assert.Equal(string.Empty, CountryCatalog.CodeForName(input));
            Assert.Equal(string.Empty, CountryCatalog.NameForCode(input));
        }
    }
}
