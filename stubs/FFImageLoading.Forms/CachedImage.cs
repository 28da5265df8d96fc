// Stand-in for Xamarin.FFImageLoading.Forms (not served here): CachedImage is a Xamarin.Forms Image, so its Source
// is resolved, loaded and cached by Xamarin.Forms' own image sources (file, stream, URI with its download cache).
// Only the members the app uses are here.
using System.Collections.Generic;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public static readonly BindableProperty LoadingPlaceholderProperty =
            BindableProperty.Create(nameof(LoadingPlaceholder), typeof(ImageSource), typeof(CachedImage));

        public ImageSource LoadingPlaceholder
        {
            get { return (ImageSource)GetValue(LoadingPlaceholderProperty); }
            set { SetValue(LoadingPlaceholderProperty, value); }
        }

        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();
    }
}

namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}

namespace FFImageLoading.Transformations
{
    // Marks the image to be shown cut to a circle; drawing it is the platform's part.
    public class CircleTransformation : ITransformation
    {
    }
}
