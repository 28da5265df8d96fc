/*
 * Code-behind page whose text-changed handler keeps an entry's text upper-case and drops a
 * character typed past the fourth.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Capture.Mobile.Common;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml.Internals;

namespace Capture.Mobile.Views.LoggedOutViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceRegistrationStart : Capture.Mobile.Common.CaptureBasePage<DeviceRegistrationStartModel>
    {
        public DeviceRegistrationStart()
        {
            InitializeComponent();
        }

        void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            var val = entry.Text; 
            // Only the last character is removed per event, so typing e after ABCD gives ABCDe,
            // which is trimmed back to ABCD.
            if (val != null && val.Length > 4)
                val = val.Remove(val.Length - 1);
            // Null text stays null because of the null-conditional call.
            entry.Text = val?.ToUpper(); 
        }
    }
}
