using Capture.Mobile.Views;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Each click pushes a new CreateObservation page onto the current navigation stack.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();
        }

        async void OnPostClick(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new CreateObservation());
        }
    }
}
