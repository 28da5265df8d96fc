/*
 * Holds a fixed, in-memory table of countries and answers lookups against it by two-letter code. A
 * static constructor builds the table once from the hard-coded array in GetCountryData. It stores
 * the result twice: as an ordered immutable list for enumeration, and as an immutable dictionary
 * keyed on Code for validation and single lookups. Both collections hold the same Country
 * instances, so a country reached by either route is the same object. The first four entries carry
 * a real Market value and currency code and symbol. Every later entry uses Market.None with empty
 * currency strings.
 */
using System.Collections.Generic;
using System.Linq;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using System.Collections.Immutable;

namespace Capture.Mobile.Shared.Constants
{
    /// <summary>
    /// Static-only access point for country data. Instances carry no state, since every member and
    /// field is static and shares the one table built by the static constructor.
    /// </summary>
    public class Countries
    {
        /// <summary>
        /// Countries in the exact order written in GetCountryData: the four market countries first,
        /// then the rest. Get() copies from this list, so that order is what callers see when they
        /// build pickers or lists.
        /// </summary>
        static readonly IImmutableList<Country> _countries;
        /// <summary>
        /// Lookup from Code to Country, backing IsValid and Get(string). Keys use the default
        /// string comparer, which is ordinal and case-sensitive. "GB" is found but "gb" or " GB" is
        /// not, so callers must pass codes in the same upper-case form used in the table.
        /// </summary>
        static readonly IImmutableDictionary<string, Country> _countryLookup;

        /// <summary>
        /// The runtime runs this constructor once, before the first access to any static member,
        /// and guarantees it is thread-safe. After it finishes, both fields are read-only immutable
        /// collections, so concurrent readers need no locking. If the constructor throws, every
        /// later use of the class fails with a TypeInitializationException.
        /// </summary>
        static Countries()
        {
            // The data is fetched once into a local and reused for both collections. Both fields
            // therefore reference the same Country objects instead of two separately constructed
            // sets.
            var countryData = GetCountryData();

            // Snapshotting into an immutable list keeps the declaration order and stops any caller
            // from changing the shared sequence.
            _countries = countryData.ToImmutableList();
            // Building the dictionary requires every Code to be unique. A repeated code makes
            // ToImmutableDictionary throw ArgumentException, which breaks the static constructor
            // and with it the whole class. Dial codes are not unique and could not serve as keys.
            // For example, "US" and "CA" both have "+1", "KZ" and "RU" both have "+7", and "GP",
            // "BL" and "MF" share "+590".
            _countryLookup = countryData.ToImmutableDictionary(c => c.Code);
        }

        /// <summary>
        /// Returns every country in table order as a new List&lt;Country&gt; on each call. Callers
        /// may add, remove or sort their copy without affecting the shared table or other callers.
        /// </summary>
        public static IList<Country> Get()
        {
            // ToList copies only the references into a fresh list. The Country objects inside are
            // the same ones held by the static fields and returned by Get(string).
            return _countries.ToList();
        }

        /// <summary>
        /// Answers whether a code appears in the table, using an exact, case-sensitive match. For
        /// example, IsValid("AE") is true and IsValid("ae") is false. The immutable dictionary does
        /// not accept a null key, so a null code raises ArgumentNullException instead of returning
        /// false.
        /// </summary>
        public static bool IsValid(string countryCode)
        {
            // This is a hash lookup on the dictionary built in the static constructor rather than
            // a scan of the list, so the cost does not grow with the table size.
            return _countryLookup.ContainsKey(countryCode);
        }

        /// <summary>
        /// Returns the country for an exact code match, or the default value of Country when the
        /// code is absent. Callers that cannot rule out an unknown code should check IsValid first
        /// or handle the default result. As with IsValid, the code is compared case-sensitively,
        /// and a null code is rejected by the dictionary with ArgumentNullException.
        /// </summary>
        public static Country Get(string countryCode)
        {
            // TryGetValue's boolean result is ignored on purpose. On a miss, the out variable is
            // left at the default for Country, and that default is what gets returned. For
            // example, Get("GB") yields the United Kingdom entry with "+44", Market.UK and "GBP",
            // while Get("XX") yields the default.
            _countryLookup.TryGetValue(countryCode, out var country);

            // The same Country reference stored in both static collections is returned, not a
            // copy.
            return country;
        }


        /// <summary>
        /// Supplies the raw table that the static constructor turns into the list and the
        /// dictionary; nothing else calls it. Each entry passes, in order, the two-letter code, the
        /// display name, the dialling prefix, the Market, the currency code and the currency
        /// symbol. A dialling prefix may contain a space and a second number group, as with "+1
        /// 684" or "+44 1481". Several prefixes are shared between entries. Any code added here
        /// must be unique across the whole array, or the class will fail to initialise.
        /// </summary>
        private static IEnumerable<Country> GetCountryData()
        {
            // Array order decides the order of Get(). The four entries with a real Market (UK,
            // India, USA and UAE) come first, each with currency details. All later entries use
            // Market.None and empty strings for currency code and symbol, so code reading those
            // fields must cope with empty values. After the first block, entries are not strictly
            // alphabetical: a second run starting at Antarctica follows Zimbabwe.
            return new[]
            {
                new Country("GB", "United Kingdom", "+44", Market.UK,  "GBP", "£"),
                new Country("IN", "India", "+91", Market.India, "INR", "₹"),
                new Country("US", "United States", "+1", Market.USA,"USD","$"),
                new Country("AE", "United Arab Emirates", "+971", Market.UAE, "AED", "د.إ;"),

                new Country("AF", "Afghanistan", "+93", Market.None, "", ""),
                new Country("AL", "Albania", "+355", Market.None, "", ""),
                new Country("DZ", "Algeria", "+213", Market.None, "", ""),
                new Country("AS", "American Samoa", "+1 684", Market.None, "", ""),
                new Country("AD", "Andorra", "+376", Market.None, "", ""),
                new Country("AO", "Angola", "+244", Market.None, "", ""),
                new Country("AI", "Anguilla", "+1 264", Market.None, "", ""),
                new Country("AG", "Antigua and Barbuda", "+1 268", Market.None, "", ""),
                new Country("AR", "Argentina", "+54", Market.None, "", ""),
                new Country("AM", "Armenia", "+374", Market.None, "", ""),
                new Country("AW", "Aruba", "+297", Market.None, "", ""),
                new Country("AU", "Australia", "+61", Market.None, "", ""),
                new Country("AT", "Austria", "+43", Market.None, "", ""),
                new Country("AZ", "Azerbaijan", "+994", Market.None, "", ""),
                new Country("BS", "Bahamas", "+1 242", Market.None, "", ""),
                new Country("BH", "Bahrain", "+973", Market.None, "", ""),
                new Country("BD", "Bangladesh", "+880", Market.None, "", ""),
                new Country("BB", "Barbados", "+1 246", Market.None, "", ""),
                new Country("BY", "Belarus", "+375", Market.None, "", ""),
                new Country("BE", "Belgium", "+32", Market.None, "", ""),
                new Country("BZ", "Belize", "+501", Market.None, "", ""),
                new Country("BJ", "Benin", "+229", Market.None, "", ""),
                new Country("BM", "Bermuda", "+1 441", Market.None, "", ""),
                new Country("BT", "Bhutan", "+975", Market.None, "", ""),
                new Country("BA", "Bosnia and Herzegovina", "+387", Market.None, "", ""),
                new Country("BW", "Botswana", "+267", Market.None, "", ""),
                new Country("BR", "Brazil", "+55", Market.None, "", ""),
                new Country("IO", "British Indian Ocean Territory", "+246", Market.None, "", ""),
                new Country("BG", "Bulgaria", "+359", Market.None, "", ""),
                new Country("BF", "Burkina Faso", "+226", Market.None, "", ""),
                new Country("BI", "Burundi", "+257", Market.None, "", ""),
                new Country("KH", "Cambodia", "+855", Market.None, "", ""),
                new Country("CM", "Cameroon", "+237", Market.None, "", ""),
                new Country("CA", "Canada", "+1", Market.None, "", ""),
                new Country("CV", "Cape Verde", "+238", Market.None, "", ""),
                new Country("KY", "Cayman Islands", "+1 345", Market.None, "", ""),
                new Country("CF", "Central African Republic", "+236", Market.None, "", ""),
                new Country("TD", "Chad", "+235", Market.None, "", ""),
                new Country("CL", "Chile", "+56", Market.None, "", ""),
                new Country("CN", "China", "+86", Market.None, "", ""),
                new Country("CX", "Christmas Island", "+61", Market.None, "", ""),
                new Country("CO", "Colombia", "+57", Market.None, "", ""),
                new Country("KM", "Comoros", "+269", Market.None, "", ""),
                new Country("CG", "Republic of the Congo", "+242", Market.None, "", ""),
                new Country("CK", "Cook Islands", "+682", Market.None, "", ""),
                new Country("CR", "Costa Rica", "+506", Market.None, "", ""),
                new Country("HR", "Croatia", "+385", Market.None, "", ""),
                new Country("CU", "Cuba", "+53", Market.None, "", ""),
                new Country("CY", "Cyprus", "+357", Market.None, "", ""),
                new Country("CZ", "Czech Republic", "+420", Market.None, "", ""),
                new Country("DK", "Denmark", "+45", Market.None, "", ""),
                new Country("DJ", "Djibouti", "+253", Market.None, "", ""),
                new Country("DM", "Dominica", "+1 767", Market.None, "", ""),
                new Country("DO", "Dominican Republic", "+1 849", Market.None, "", ""),
                new Country("EC", "Ecuador", "+593", Market.None, "", ""),
                new Country("EG", "Egypt", "+20", Market.None, "", ""),
                new Country("SV", "El Salvador", "+503", Market.None, "", ""),
                new Country("GQ", "Equatorial Guinea", "+240", Market.None, "", ""),
                new Country("ER", "Eritrea", "+291", Market.None, "", ""),
                new Country("EE", "Estonia", "+372", Market.None, "", ""),
                new Country("ET", "Ethiopia", "+251", Market.None, "", ""),
                new Country("FO", "Faroe Islands", "+298", Market.None, "", ""),
                new Country("FJ", "Fiji", "+679", Market.None, "", ""),
                new Country("FI", "Finland", "+358", Market.None, "", ""),
                new Country("FR", "France", "+33", Market.None, "", ""),
                new Country("GF", "French Guiana", "+594", Market.None, "", ""),
                new Country("PF", "French Polynesia", "+689", Market.None, "", ""),
                new Country("GA", "Gabon", "+241", Market.None, "", ""),
                new Country("GM", "Gambia", "+220", Market.None, "", ""),
                new Country("GE", "Georgia", "+995", Market.None, "", ""),
                new Country("DE", "Germany", "+49", Market.None, "", ""),
                new Country("GH", "Ghana", "+233", Market.None, "", ""),
                new Country("GI", "Gibraltar", "+350", Market.None, "", ""),
                new Country("GR", "Greece", "+30", Market.None, "", ""),
                new Country("GL", "Greenland", "+299", Market.None, "", ""),
                new Country("GD", "Grenada", "+1 473", Market.None, "", ""),
                new Country("GP", "Guadeloupe", "+590", Market.None, "", ""),
                new Country("GU", "Guam", "+1 671", Market.None, "", ""),
                new Country("GT", "Guatemala", "+502", Market.None, "", ""),
                new Country("GN", "Guinea", "+224", Market.None, "", ""),
                new Country("GW", "Guinea-Bissau", "+245", Market.None, "", ""),
                new Country("GY", "Guyana", "+592", Market.None, "", ""),
                new Country("HT", "Haiti", "+509", Market.None, "", ""),
                new Country("HN", "Honduras", "+504", Market.None, "", ""),
                new Country("HU", "Hungary", "+36", Market.None, "", ""),
                new Country("IS", "Iceland", "+354", Market.None, "", ""),
                new Country("ID", "Indonesia", "+62", Market.None, "", ""),
                new Country("IQ", "Iraq", "+964", Market.None, "", ""),
                new Country("IE", "Ireland", "+353", Market.None, "", ""),
                new Country("IL", "Israel", "+972", Market.None, "", ""),
                new Country("IT", "Italy", "+39", Market.None, "", ""),
                new Country("JM", "Jamaica", "+1 876", Market.None, "", ""),
                new Country("JP", "Japan", "+81", Market.None, "", ""),
                new Country("JO", "Jordan", "+962", Market.None, "", ""),
                new Country("KZ", "Kazakhstan", "+7", Market.None, "", ""),
                new Country("KE", "Kenya", "+254", Market.None, "", ""),
                new Country("KI", "Kiribati", "+686", Market.None, "", ""),
                new Country("KW", "Kuwait", "+965", Market.None, "", ""),
                new Country("KG", "Kyrgyzstan", "+996", Market.None, "", ""),
                new Country("LV", "Latvia", "+371", Market.None, "", ""),
                new Country("LB", "Lebanon", "+961", Market.None, "", ""),
                new Country("LS", "Lesotho", "+266", Market.None, "", ""),
                new Country("LR", "Liberia", "+231", Market.None, "", ""),
                new Country("LI", "Liechtenstein", "+423", Market.None, "", ""),
                new Country("LT", "Lithuania", "+370", Market.None, "", ""),
                new Country("LU", "Luxembourg", "+352", Market.None, "", ""),
                new Country("MG", "Madagascar", "+261", Market.None, "", ""),
                new Country("MW", "Malawi", "+265", Market.None, "", ""),
                new Country("MY", "Malaysia", "+60", Market.None, "", ""),
                new Country("MV", "Maldives", "+960", Market.None, "", ""),
                new Country("ML", "Mali", "+223", Market.None, "", ""),
                new Country("MT", "Malta", "+356", Market.None, "", ""),
                new Country("MH", "Marshall Islands", "+692", Market.None, "", ""),
                new Country("MQ", "Martinique", "+596", Market.None, "", ""),
                new Country("MR", "Mauritania", "+222", Market.None, "", ""),
                new Country("MU", "Mauritius", "+230", Market.None, "", ""),
                new Country("YT", "Mayotte", "+262", Market.None, "", ""),
                new Country("MX", "Mexico", "+52", Market.None, "", ""),
                new Country("MC", "Monaco", "+377", Market.None, "", ""),
                new Country("MN", "Mongolia", "+976", Market.None, "", ""),
                new Country("ME", "Montenegro", "+382", Market.None, "", ""),
                new Country("MS", "Montserrat", "+1 664", Market.None, "", ""),
                new Country("MA", "Morocco", "+212", Market.None, "", ""),
                new Country("MM", "Myanmar", "+95", Market.None, "", ""),
                new Country("NA", "Namibia", "+264", Market.None, "", ""),
                new Country("NR", "Nauru", "+674", Market.None, "", ""),
                new Country("NP", "Nepal", "+977", Market.None, "", ""),
                new Country("NL", "Netherlands", "+31", Market.None, "", ""),
                new Country("AN", "Netherlands Antilles", "+599", Market.None, "", ""),
                new Country("NC", "New Caledonia", "+687", Market.None, "", ""),
                new Country("NZ", "New Zealand", "+64", Market.None, "", ""),
                new Country("NI", "Nicaragua", "+505", Market.None, "", ""),
                new Country("NE", "Niger", "+227", Market.None, "", ""),
                new Country("NG", "Nigeria", "+234", Market.None, "", ""),
                new Country("NU", "Niue", "+683", Market.None, "", ""),
                new Country("NF", "Norfolk Island", "+672", Market.None, "", ""),
                new Country("MP", "Northern Mariana Islands", "+1 670", Market.None, "", ""),
                new Country("NO", "Norway", "+47", Market.None, "", ""),
                new Country("OM", "Oman", "+968", Market.None, "", ""),
                new Country("PK", "Pakistan", "+92", Market.None, "", ""),
                new Country("PW", "Palau", "+680", Market.None, "", ""),
                new Country("PA", "Panama", "+507", Market.None, "", ""),
                new Country("PG", "Papua New Guinea", "+675", Market.None, "", ""),
                new Country("PY", "Paraguay", "+595", Market.None, "", ""),
                new Country("PE", "Peru", "+51", Market.None, "", ""),
                new Country("PH", "Philippines", "+63", Market.None, "", ""),
                new Country("PL", "Poland", "+48", Market.None, "", ""),
                new Country("PT", "Portugal", "+351", Market.None, "", ""),
                new Country("PR", "Puerto Rico", "+1 939", Market.None, "", ""),
                new Country("QA", "Qatar", "+974", Market.None, "", ""),
                new Country("RO", "Romania", "+40", Market.None, "", ""),
                new Country("RW", "Rwanda", "+250", Market.None, "", ""),
                new Country("WS", "Samoa", "+685", Market.None, "", ""),
                new Country("SM", "San Marino", "+378", Market.None, "", ""),
                new Country("SA", "Saudi Arabia", "+966", Market.None, "", ""),
                new Country("SN", "Senegal", "+221", Market.None, "", ""),
                new Country("RS", "Serbia", "+381", Market.None, "", ""),
                new Country("SC", "Seychelles", "+248", Market.None, "", ""),
                new Country("SL", "Sierra Leone", "+232", Market.None, "", ""),
                new Country("SG", "Singapore", "+65", Market.None, "", ""),
                new Country("SK", "Slovakia", "+421", Market.None, "", ""),
                new Country("SI", "Slovenia", "+386", Market.None, "", ""),
                new Country("SB", "Solomon Islands", "+677", Market.None, "", ""),
                new Country("ZA", "South Africa", "+27", Market.None, "", ""),
                new Country("GS", "South Georgia and the South Sandwich Islands", "+500", Market.None, "", ""),
                new Country("ES", "Spain", "+34", Market.None, "", ""),
                new Country("LK", "Sri Lanka", "+94", Market.None, "", ""),
                new Country("SD", "Sudan", "+249", Market.None, "", ""),
                new Country("SR", "Suriname", "+597", Market.None, "", ""),
                new Country("SZ", "Swaziland", "+268", Market.None, "", ""),
                new Country("SE", "Sweden", "+46", Market.None, "", ""),
                new Country("CH", "Switzerland", "+41", Market.None, "", ""),
                new Country("TJ", "Tajikistan", "+992", Market.None, "", ""),
                new Country("TH", "Thailand", "+66", Market.None, "", ""),
                new Country("TG", "Togo", "+228", Market.None, "", ""),
                new Country("TK", "Tokelau", "+690", Market.None, "", ""),
                new Country("TO", "Tonga", "+676", Market.None, "", ""),
                new Country("TT", "Trinidad and Tobago", "+1 868", Market.None, "", ""),
                new Country("TN", "Tunisia", "+216", Market.None, "", ""),
                new Country("TR", "Turkey", "+90", Market.None, "", ""),
                new Country("TM", "Turkmenistan", "+993", Market.None, "", ""),
                new Country("TC", "Turks and Caicos Islands", "+1 649", Market.None, "", ""),
                new Country("TV", "Tuvalu", "+688", Market.None, "", ""),
                new Country("UG", "Uganda", "+256", Market.None, "", ""),
                new Country("UA", "Ukraine", "+380", Market.None, "", ""),
                new Country("UY", "Uruguay", "+598", Market.None, "", ""),
                new Country("UZ", "Uzbekistan", "+998", Market.None, "", ""),
                new Country("VU", "Vanuatu", "+678", Market.None, "", ""),
                new Country("WF", "Wallis and Futuna", "+681", Market.None, "", ""),
                new Country("YE", "Yemen", "+967", Market.None, "", ""),
                new Country("ZM", "Zambia", "+260", Market.None, "", ""),
                new Country("ZW", "Zimbabwe", "+263", Market.None, "", ""),
                new Country("AQ", "Antarctica", "+672", Market.None, "", ""),
                new Country("BO", "Bolivia", "+591", Market.None, "", ""),
                new Country("BN", "Brunei Darussalam", "+673", Market.None, "", ""),
                new Country("CC", "Cocos Islands", "+61", Market.None, "", ""),
                new Country("CD", "Democratic Republic of the Congo", "+243", Market.None, "", ""),
                new Country("CI", "Ivory Coast", "+225", Market.None, "", ""),
                new Country("FK", "Falkland Islands", "+500", Market.None, "", ""),
                new Country("GG", "Guernsey", "+44 1481", Market.None, "", ""),
                new Country("VA", "Vatican", "+379", Market.None, "", ""),
                new Country("HK", "Hong Kong", "+852", Market.None, "", ""),
                new Country("IR", "Iran", "+98", Market.None, "", ""),
                new Country("IM", "Isle of Man", "+44 1624", Market.None, "", ""),
                new Country("JE", "Jersey", "+44 1534", Market.None, "", ""),
                new Country("KP", "North Korea", "+850", Market.None, "", ""),
                new Country("KR", "South Korea", "+82", Market.None, "", ""),
                new Country("LA", "Laos", "+856", Market.None, "", ""),
                new Country("LY", "Libya", "+218", Market.None, "", ""),
                new Country("MO", "Macao", "+853", Market.None, "", ""),
                new Country("MK", "Macedonia", "+389", Market.None, "", ""),
                new Country("FM", "Micronesia", "+691", Market.None, "", ""),
                new Country("MD", "Moldova", "+373", Market.None, "", ""),
                new Country("MZ", "Mozambique", "+258", Market.None, "", ""),
                new Country("PS", "Palestine", "+970", Market.None, "", ""),
                new Country("PN", "Pitcairn", "+872", Market.None, "", ""),
                new Country("RE", "Reunion", "+262", Market.None, "", ""),
                new Country("RU", "Russia", "+7", Market.None, "", ""),
                new Country("BL", "Saint Barthelemy", "+590", Market.None, "", ""),
                new Country("SH", "Saint Helena", "+290", Market.None, "", ""),
                new Country("KN", "Saint Kitts and Nevis", "+1 869", Market.None, "", ""),
                new Country("LC", "Saint Lucia", "+1 758", Market.None, "", ""),
                new Country("MF", "Saint Martin", "+590", Market.None, "", ""),
                new Country("PM", "Saint Pierre and Miquelon", "+508", Market.None, "", ""),
                new Country("VC", "Saint Vincent and the Grenadines", "+1 784", Market.None, "", ""),
                new Country("ST", "Sao Tome and Principe", "+239", Market.None, "", ""),
                new Country("SO", "Somalia", "+252", Market.None, "", ""),
                new Country("SJ", "Svalbard and Jan Mayen", "+47", Market.None, "", ""),
                new Country("SY", "Syria", "+963", Market.None, "", ""),
                new Country("TW", "Taiwan", "+886", Market.None, "", ""),
                new Country("TZ", "Tanzania, United Republic of", "+255", Market.None, "", ""),
                new Country("TL", "East Timor", "+670", Market.None, "", ""),
                new Country("VE", "Venezuela", "+58", Market.None, "", ""),
                new Country("VN", "Vietnam", "+84", Market.None, "", ""),
                new Country("VG", "British Virgin Islands", "+1 284", Market.None, "", ""),
                new Country("VI", "U.S. Virgin Islands", "+1 340", Market.None, "", "")
            };

        }

    }





}
