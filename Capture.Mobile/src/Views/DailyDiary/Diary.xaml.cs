/*
 * Code-behind for a diary page that defers its logic to the page model. Tapping the shown date
 * opens the date picker. Both appearing and picking a date refresh the model's next-date flag, and
 * picking a date also reloads the entries.
 */
using System;
using System.Threading.Tasks;
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views.DailyDiary
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Diary : CaptureBasePage<DiaryModel>
    {
        public Diary()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        { 
            this.GetPageModel().SetIsNextDateEnabled(); 
            base.OnAppearing();
        }

        private void SelectedDate_Tapped(object sender, EventArgs e)
        {
            // Focusing the picker opens its selection dialog, so the tapped date works as the
            // picker's trigger.
            DatePicker.Focus();
        }

        private async void DatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            var pagemodel = this.GetPageModel();
            pagemodel.SetIsNextDateEnabled();
            // The next-date flag is refreshed before the entries for the new date finish loading.
            await pagemodel.LoadEntries();
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // deselect the item so that if they press it again the onselectedChanged event is triggered
            ((ListView)sender).SelectedItem = null;
        }
    }
}
