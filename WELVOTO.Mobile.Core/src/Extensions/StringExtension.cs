/*
 * Replaces dots with underscores, passing null or empty strings through unchanged, and formats a
 * Color as #RRGGBB.
 */
using Xamarin.Forms;

namespace WELVOTO.Mobile.Core.Extensions
{
    public static class StringExtension
    {
        public static string ReplaceDotWithUnderscore(this string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                return str.Replace(".", "_");
            }
            return str;
        }

        public static string GetHexString(this Color color)
        {
            // Components in 0–1 scale to 0–255 and truncate, so 0.5 gives 127, written 7F; alpha
            // is dropped.
            int r = (int)(color.R * 255);
            int g = (int)(color.G * 255);
            int b = (int)(color.B * 255);

            return $"#{r:X2}{g:X2}{b:X2}";
        }
    }
}
