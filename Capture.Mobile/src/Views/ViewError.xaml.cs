/*
 * Displays an error message: the page binds to a model that holds a single error string, set once
 * when the model is constructed.
 */
using System;
using System.Xml.Serialization;
using System.Xml.XPath;
using Capture.Mobile.Common;
using Xamvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewError : CaptureBasePage<ViewErrorModel>
    {
        public ViewError()
        {
            InitializeComponent();
        }
    }

    public class ViewErrorModel : CaptureBasePageModel
    {
        private string _error;

        public ViewErrorModel(string error)
        {
            Error = error;
        }
        
        public string Error
        {
            get => _error;
            private set
            {
                // The equality check avoids raising a change notification when the same text is
                // assigned.
                if (string.Equals(_error, value))
                    return;
                
                _error = value;
                OnPropertyChanged(nameof(Error));
            }
        }
        
    }
    
}
