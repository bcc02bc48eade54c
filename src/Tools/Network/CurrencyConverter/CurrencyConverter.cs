using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace Tools.Network.CurrencyConverter
{
    /// <summary>Exchange rates from the European Central Bank's daily euro reference rates.</summary>
    public static class CurrencyConverter
    {
        /// <summary>Where the daily reference rates are read.</summary>
        public static string RatesUrl = "https://www.ecb.europa.eu/stats/eurofxref/eurofxref-daily.xml";

        /// <summary>The currencies of the reference rates, and the euro.</summary>
        public static string[] GetCurrencyTags()
        {
            return new[] { "EUR", "USD", "JPY", "BGN", "CZK", "DKK", "GBP", "HUF", "PLN", "RON", "SEK", "CHF",
                "ISK", "NOK", "TRY", "AUD", "BRL", "CAD", "CNY", "HKD", "IDR", "ILS", "INR", "KRW", "MXN",
                "MYR", "NZD", "PHP", "SGD", "THB", "ZAR" };
        }

        /// <summary>How many units of code one euro buys.</summary>
        public static double GetCurrencyRateInEuro(string code)
        {
            if (code.Equals("EUR", StringComparison.OrdinalIgnoreCase))
                return 1;
            string xml;
            using (var client = new WebClient())
                xml = client.DownloadString(RatesUrl);
            XElement cube = XDocument.Parse(xml).Descendants()
                .FirstOrDefault(e => e.Name.LocalName == "Cube" &&
                    string.Equals((string)e.Attribute("currency"), code, StringComparison.OrdinalIgnoreCase));
            if (cube == null)
                throw new ArgumentException("No reference rate for " + code);
            return double.Parse((string)cube.Attribute("rate"), CultureInfo.InvariantCulture);
        }

        /// <summary>What amount of from is worth in to.</summary>
        public static double GetExchangeRate(string from, string to, int amount)
        {
            return amount * GetCurrencyRateInEuro(to) / GetCurrencyRateInEuro(from);
        }
    }
}
