/*
 * Extends the Xamarin.Forms WebView with two bindable properties, a cookie container and a
 * navigation address, which bindings or platform code can read and set. Each setter returns early
 * when the value is unchanged; otherwise it stores the value and raises a change notification.
 */
using System;
using System.Net;
using Xamarin.Forms;

namespace WELVOTO.Mobile.Core.Controls
{
    public class CookieWebView : WebView
    {
        public static readonly BindableProperty CookiesProperty = BindableProperty.Create(
            propertyName: "Cookies",
            returnType: typeof(CookieContainer),
            declaringType: typeof(CookieWebView),
            defaultValue: default(CookieContainer),
            defaultBindingMode: BindingMode.OneWay);

        public static readonly BindableProperty NavUriProperty = BindableProperty.Create(
            propertyName: "NavUri",
            returnType: typeof(string),
            declaringType: typeof(string),
            defaultValue: default(string));

        public CookieContainer Cookies
        {
            get { return (CookieContainer) GetValue(CookiesProperty); }
            set
            {
                // object.Equals treats two nulls as equal, so setting null when Cookies is already
                // null does nothing.
                if (object.Equals(Cookies, value))
                    return;
                SetValue(CookiesProperty, value);
                OnPropertyChanged("Cookies");
            }
        }

        public string NavUri
        {
            get { return (string) GetValue(NavUriProperty); }
            set
            {
                // Ordinal comparison is case-sensitive: changing "a" to "A" counts as a change.
                if (String.Equals(NavUri, value, StringComparison.Ordinal))
                    return;
                SetValue(NavUriProperty, value);
                OnPropertyChanged("NavUri");
            }
        }

        public CookieWebView()
        {
            // The registered default is null, so each view gets its own empty container here.
            Cookies = new CookieContainer();
        }
    }
}
