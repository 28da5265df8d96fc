/*
 * Immutable country record: code, name, phone prefix, market, currency code and currency sign. All
 * properties are get-only, so the constructor is the only place they are set.
 */
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
    public class Country
    {
        public string Code { get; }
    
        public string Name { get; }

        public string PhonePrefix { get; }
        public Market Market { get; }

        public string CurrencyCode{ get; }

        public string CurrencySign { get; }

        public Country(string code, string name, string phonePrefix, Market market, string currencyCode, string currencySign)
        {
            Code = code;
            Name = name;
            PhonePrefix = phonePrefix;
            Market = market;
            CurrencyCode = currencyCode;
            CurrencySign = currencySign;
        }
    }
}
