using System.Windows.Input;
using Capture.Mobile.ViewModels;
using Xamarin.Forms;

namespace Capture.Mobile.Views.CreateObservationViews
{
    public class ImageData
    {
        public Artifact Artifact { get; set; }

        public Rectangle Bounds { get; set; }

        public ICommand PlayArtifactCommand { get; set; }

        public ICommand DeleteArtifactCommand { get; set; }
    }
}
