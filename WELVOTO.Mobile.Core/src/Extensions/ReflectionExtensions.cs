/*
 * Reads a public property by name through reflection; a null item, an unknown name or a throwing
 * getter all yield null.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace WELVOTO.Mobile.Core.Extensions
{
    public static class ReflectionExtensions
    {
        public static object GetPropertyValue<TState>(this TState item, string propertyName) 
        {
            try
            {
                return item.GetType().GetProperty(propertyName).GetValue(item);
            }
            catch { }

            return null;
        }
    }
}
