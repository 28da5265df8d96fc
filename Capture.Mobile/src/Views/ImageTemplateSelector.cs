/*
 * Chooses how each item of a media list is shown: artifacts whose file type is video get
 * VideoTemplate, and every other item, including null, gets ImageTemplate.
 */
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.ViewModels;
using Xamarin.Forms;

namespace Capture.Mobile.Views
{
    public class ImageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ImageTemplate { get; set; }
        public DataTemplate VideoTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var artifact = (Artifact)item;
            if (artifact != null && artifact.FileType == FileType.Video)
                return VideoTemplate;

            return ImageTemplate;
        }
    }
}
