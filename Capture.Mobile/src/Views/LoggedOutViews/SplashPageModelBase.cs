/*
 * Loads the splash screen's logo, background and placeholder images from embedded resources, and
 * provides a command that opens a link passed from the view. All three images are resolved in the
 * constructor from the assembly that defines CodeEntry, so each resource name must match an
 * embedded resource path in that assembly. Each property setter notifies bindings only when the
 * new value differs from the stored one.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Common.Controls;
using Capture.Mobile.Common;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamvvm;

namespace Capture.Mobile.Views.LoggedOutViews
{
	public abstract class SplashPageModelBase : CaptureBasePageModel
    {
        ImageSource _LogoUrl;
        public ImageSource LogoUrl
        {
            get => _LogoUrl;
            set
            {
                if (Equals(_LogoUrl, value))
                    return;

                _LogoUrl = value;
				OnPropertyChanged();
            }
        }

        ImageSource _BackgroundImage;
        public ImageSource BackgroundImage
        {
            get => _BackgroundImage;
            set
            {
                if (Equals(_BackgroundImage, value))
                    return;

                _BackgroundImage = value;
				OnPropertyChanged();
            }
        }

        ImageSource _PlaceholderIcon;
        public ImageSource PlaceholderIcon
        {
            get => _PlaceholderIcon;
            set
            {
                if (Equals(_PlaceholderIcon, value))
                    return;

                _PlaceholderIcon = value;
				OnPropertyChanged();
            }
        }

        ICommand _NavigateToUrl;
        public ICommand NavigateToUrl
        {
            get => _NavigateToUrl;
            set
            {
                if (Equals(_NavigateToUrl, value))
                    return;

                _NavigateToUrl = value;
				OnPropertyChanged();
            }
        }

        public SplashPageModelBase()
        {
            // CodeEntry is used here only to locate the assembly that holds the shared resources.
            var assembly = typeof(CodeEntry).GetTypeInfo().Assembly;
            
            PlaceholderIcon = ImageSource.FromResource("Capture.Common.Resources.placeholder.png", assembly);
            BackgroundImage = ImageSource.FromResource("Capture.Common.Resources.bgpng.png", assembly);
            // The logo is an SVG, so it is loaded through FFImageLoading's SvgImageSource rather
            // than ImageSource.
            LogoUrl = SvgImageSource.FromResource("Capture.Common.Resources.logo.svg",assembly);

			// The parameter's string form must be an absolute URI; a null parameter or a relative
			// address throws inside the handler.
			NavigateToUrl = new BaseCommand((param) => {
				var url = param.ToString();
				Device.OpenUri(new Uri(url));
			});
		}

		/// <summary>
		/// Only forwards to the base Init and adds no initialization of its own.
		/// </summary>
		internal override async Task Init()
		{
			await base.Init();
		}
	}
}
