/*
 * Page for SelectCurriculaModel, built from its compiled XAML when constructed; each time it
 * disappears it clears the page cache entry for that model type before running the base handling.
 */
using Capture.Mobile.Common;
using Plugin.Connectivity;
using Xamvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Capture.Mobile.Services;

namespace Capture.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectCurricula : CaptureBasePage<SelectCurriculaModel>
	{		
		public SelectCurricula () 
		{
			// Builds the controls declared in the XAML, so it must run before any of them is used.
			InitializeComponent ();
        }

        protected override void OnDisappearing()
        {
            PageExtensions.RemovePageTypeFromCache<SelectCurriculaModel>(this);
            base.OnDisappearing();
        }
    }
}
