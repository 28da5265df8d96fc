/*
 * A Xamarin.Forms content page with two back-button settings: a bindable flag that binds two-way
 * by default and starts false, and a plain action property. Both setters return early on an
 * unchanged value and otherwise raise a property-changed notification.
 */
using System;
using Xamarin.Forms;

namespace Capture.Mobile.CustomPages
{
    public class CaptureContentPage : ContentPage
    {
        public static readonly BindableProperty EnableBackButtonOverrideProperty =
            BindableProperty.Create("EnableBackButtonOverride", typeof(bool), typeof(CaptureContentPage), false,
                BindingMode.TwoWay);

        private Action bon;

        public Action CustomBackButtonAction
        {
            get => bon;
            set
            {
                // Delegate equality compares target and method, so assigning an equivalent
                // delegate raises no notification.
                if (Equals(bon, value)) return;
                bon = value;
                OnPropertyChanged();
            }
        }

        public bool EnableBackButtonOverride
        {
            get => (bool) GetValue(EnableBackButtonOverrideProperty);
            set
            {
                if (EnableBackButtonOverride.Equals(value)) return;
                SetValue(EnableBackButtonOverrideProperty, value);
                OnPropertyChanged();
            }
        }
    }
}
