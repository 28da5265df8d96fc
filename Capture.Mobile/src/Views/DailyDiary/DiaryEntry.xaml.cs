/*
 * A page whose entry takes a sleep duration as a whole number of minutes and shows it in a label
 * as hours and minutes, undoing any edit that doesn't parse.
 */
using System;
using System.Xml.Serialization;
using Capture.Mobile.Common;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views.DailyDiary
{
  [XamlCompilation( XamlCompilationOptions.Compile )]

  public partial class DiaryEntry : CaptureBasePage<DiaryEntryModel>
  {
    public DiaryEntry()
    {
      InitializeComponent();
    }

    private void SleepDuration_TextChanged(object sender, TextChangedEventArgs e)
    {
      int hours = 0;
      int minutes = 0;

      Entry entry = sender as Entry;
      string durationText = entry.Text;
      if ( !String.IsNullOrEmpty( durationText ) )
      {
        int duration;
        if ( !int.TryParse( durationText, out duration ) || duration < 0 )
        {
          // Only a whole, non -ve number is accepted so ignore anything else.
          entry.Text = e.OldTextValue;
          durationText = entry.Text;
        }

        // The restored old text may be empty, so it is checked again before converting.
        if ( !String.IsNullOrEmpty( durationText ) )
        {
          if ( int.TryParse( durationText, out duration ) && duration >= 0 )
          {
            // For example, 135 minutes gives 2 hours and 15 minutes.
            hours = duration / 60;
            minutes = duration % 60;
          }
        }
      }
      // Empty text shows 0 hours 0 minutes.
      DurationSlept.Text = string.Format( "{0} hours {1} minutes", hours, minutes );
    }
  }
}
