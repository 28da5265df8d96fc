/*
 * Defines the post detail page and builds two item templates for its media: one for images and one
 * for videos. Each template is rebuilt per item and binds partly to the media item and partly to
 * the page's own BindingContext. Image taps send the item's Id to a page-level full-screen
 * command. Video items show their thumbnail with an icon drawn over it, and a tap anywhere runs
 * the item's play command.
 */
using System.Linq;
using Capture.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows.Input;
using AsNum.XFControls;
using Capture.Services;
using Capture.Models.Shared;
using Capture.Mobile.Common;
using FFImageLoading.Forms;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PostDetail : CaptureBasePage<PostDetailModel>
	{
        public PostDetail()
	    {
            Title = Constant.Assist.Post.ToStr();

            InitializeComponent();

        }

        /// <summary>
        /// Each image item becomes a StackLayout holding one CachedImage, which loads from the
        /// item's Url.
        /// </summary>
        private DataTemplate CreateImageTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The command binding sets source to the page, so its path reads the page model.
                // The parameter binding at the next line has no source, so it reads Id from the
                // item.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ViewFullScreenCommand", source: this));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("Id"));

                // The OnIdiom cast picks the height for the running device: 250 on a phone, 450 on
                // a tablet.
                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFit,
                    Margin = new Thickness(0, 0, 0, 0),
                    HeightRequest = (double)new OnIdiom<double> { Phone = 250, Tablet = 450 }
                };
                image.SetBinding(CachedImage.SourceProperty, new Binding("Url"));
                image.GestureRecognizers.Add(tapGesture);

                var layout = new StackLayout();
                layout.Children.Add(image);
                return layout;
            });
        }

        private DataTemplate CreateVideoTemplate()
        {
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand
                };

                var tapGesture = new TapGestureRecognizer
                {
                    NumberOfTapsRequired = 1
                };
                // This binding has no source, so PlayVideoCommand is looked up on the item, not
                // the page. Because the gesture sits on the outer layout, a tap on either the
                // thumbnail or the icon triggers it.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("PlayVideoCommand"));
                layout.GestureRecognizers.Add(tapGesture);

                var videoLayout = new AbsoluteLayout();

                var thumbnail = new CachedImage
                {
                    BackgroundColor = Color.LightGray,
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                thumbnail.SetBinding(CachedImage.SourceProperty, new Binding("LoadedThumbnail"));
                // With AbsoluteLayoutFlags.All the bounds are proportional, so (0.5, 0.5, 1, 1)
                // centers the thumbnail and makes it fill the layout.
                AbsoluteLayout.SetLayoutBounds(thumbnail, new Rectangle(0.5, 0.5, 1, 1));
                AbsoluteLayout.SetLayoutFlags(thumbnail, AbsoluteLayoutFlags.All);
                videoLayout.Children.Add(thumbnail);

                var playIcon = new CachedImage
                {
                    Aspect = Aspect.AspectFill,
                    Margin = new Thickness(0, 0, 0, 0),
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                // The icon source comes from the page model, so every video item shows the same
                // icon. It is half size, centered, and added after the thumbnail so it draws on
                // top.
                playIcon.SetBinding(CachedImage.SourceProperty, new Binding("BindingContext.VideoThumbnail", source: this));
                AbsoluteLayout.SetLayoutBounds(playIcon, new Rectangle(0.5, 0.5, 0.5, 0.5));
                AbsoluteLayout.SetLayoutFlags(playIcon, AbsoluteLayoutFlags.All);
                videoLayout.Children.Add(playIcon);

                layout.Children.Add(videoLayout);
                return layout;
            });
        }
    }
}
