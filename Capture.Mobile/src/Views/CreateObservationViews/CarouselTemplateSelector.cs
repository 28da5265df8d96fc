using Capture.Mobile.Shared.Enums;
using Xamarin.Forms;

namespace Capture.Mobile.Views.CreateObservationViews
{
    public class CarouselTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ImageTemplate { get; set; }

        public DataTemplate VideoTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var artifact = (ImageData)item;
            if (artifact.Artifact != null && artifact.Artifact.FileType == FileType.Video)
            {
                return VideoTemplate;
            }

            return ImageTemplate;
        }
    }
}
