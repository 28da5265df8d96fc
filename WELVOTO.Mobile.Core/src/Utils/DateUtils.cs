using System;

namespace WELVOTO.Mobile.Core.Utils
{
    public static class DateUtils
    {
        /// <summary>
        /// Whole seconds since 1 January 1970 UTC.
        /// </summary>
        public static long DateTimeToUnixTimestamp(DateTime dateTime)
        {
            return new DateTimeOffset(dateTime.ToUniversalTime()).ToUnixTimeSeconds();
        }

        /// <summary>
        /// The English ordinal suffix of the day: 1 gives "st", 2 "nd", 3 "rd", 11 to 13 "th".
        /// </summary>
        public static string ToDateDaySuffix(this DateTime date)
        {
            var day = date.Day;
            if (day % 100 >= 11 && day % 100 <= 13)
                return "th";
            switch (day % 10)
            {
                case 1: return "st";
                case 2: return "nd";
                case 3: return "rd";
                default: return "th";
            }
        }
    }
}
