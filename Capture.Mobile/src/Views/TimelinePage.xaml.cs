/*
 * Demo counter page. The page creates its own TimelinePageViewModel as binding context. Each
 * execution of IncreaseCountCommand raises the count and rewrites CountDisplay, which notifies
 * bound controls through PropertyChanged.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Extensions;
using Capture.Mobile.Resx;
using Capture.Mobile.ViewModels;
using System;
using System.ComponentModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimelinePage : ContentPage
    {
        public TimelinePage()
        {
            InitializeComponent();
            BindingContext = new TimelinePageViewModel();
        }
    }

    class TimelinePageViewModel : INotifyPropertyChanged
    {
        private int count;
        /// <summary>
        /// Text shown before the command has run, matching count's starting value of zero.
        /// </summary>
        private string countDisplay = "You clicked 0 times.";

        public TimelinePageViewModel()
        {
            IncreaseCountCommand = new Command(IncreaseCount);
        }

        public string CountDisplay
        {
            get
            {
                return countDisplay;
            }

            set
            {
                if (string.Equals(countDisplay, value, StringComparison.Ordinal))
                    return;

                countDisplay = value;
                OnPropertyChanged();
            }
        }

        public System.Windows.Input.ICommand IncreaseCountCommand { get; }

        /// <summary>
        /// Pre-increment means the first execution shows 1: count goes from 0 to 1 and the text
        /// becomes "You clicked 1 times".
        /// </summary>
        void IncreaseCount() => CountDisplay = $"You clicked {++count} times";

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the CountDisplay setter
        /// reports "CountDisplay" without passing it.
        /// </summary>
        void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
