/*
 * Shows a person's avatar as either a circular cached photo or a colored circle with bold white
 * initials. All layout work happens in the OnPropertyChanged override. A WidthRequest change sizes
 * everything square and builds the initials card. A ProfileAvatar change picks an image URL or
 * falls back to that card. FirstName or LastName changes recompute Initials through
 * Utils.GetInitials. The view's own BackgroundColor is moved onto the card, and width and avatar
 * may arrive in either order because each handler checks which child is currently Content.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Plugin.DeviceInfo;
using FFImageLoading.Forms;
using Capture.Mobile.Shared.ReadModels;
using Capture.Common.Common;
using Capture.Mobile.Shared.Enums;
using FFImageLoading.Transformations;

namespace Capture.Common.Controls
{
	public class Avatar : ContentView
	{

		/// <summary>
		/// Once WidthRequest or ProfileAvatar has been handled, either _profileImage or _cardView
		/// (which holds _label) is the Content.
		/// </summary>
		readonly CachedImage _profileImage;
		readonly Label _label;
		readonly CardView _cardView;

		public static readonly BindableProperty ProfileAvatarProperty =
			BindableProperty.Create("ProfileAvatar", typeof(Mobile.Shared.ReadModels.Avatar), typeof(Avatar), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

		public Mobile.Shared.ReadModels.Avatar ProfileAvatar
		{
			get { return (Mobile.Shared.ReadModels.Avatar)GetValue(ProfileAvatarProperty); }
			set
			{
				if (Equals(ProfileAvatar, value))
					return;

				SetValue(ProfileAvatarProperty, value);
				OnPropertyChanged();
			}
		}

		public static readonly BindableProperty InitialsProperty =
			BindableProperty.Create("Initials", typeof(string), typeof(Avatar), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
		public string Initials
		{
			get { return (string)GetValue(InitialsProperty); }
			set
			{
				if (string.Equals(Initials, value, StringComparison.CurrentCulture))
					return;

				SetValue(InitialsProperty, value);
				OnPropertyChanged();
			}
		}

		public static readonly BindableProperty FirstNameProperty =
			BindableProperty.Create("FirstName", typeof(string), typeof(Avatar), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
		public string FirstName
		{
			get { return (string)GetValue(FirstNameProperty); }
			set
			{
				if (string.Equals(FirstName, value, StringComparison.CurrentCulture))
					return;

				SetValue(FirstNameProperty, value);
				OnPropertyChanged();
			}
		}

		public static readonly BindableProperty LastNameProperty =
			BindableProperty.Create("LastName", typeof(string), typeof(Avatar), defaultValue: null, defaultBindingMode: BindingMode.OneWay);
		public string LastName
		{
			get { return (string)GetValue(LastNameProperty); }
			set
			{
				if (string.Equals(LastName, value, StringComparison.CurrentCulture))
					return;

				SetValue(LastNameProperty, value);
				OnPropertyChanged();
			}
		}

		public static readonly BindableProperty HasShadowProperty =
			BindableProperty.Create("HasShadow", typeof(bool), typeof(Avatar), defaultValue: false, defaultBindingMode: BindingMode.OneWay);
		public bool HasShadow
		{
			get { return (bool)GetValue(HasShadowProperty); }
			set
			{
				if (HasShadow == value) return;

				SetValue(HasShadowProperty, value);
				OnPropertyChanged();
			}
		}

		public Avatar()
		{
			_cardView = new CardView();
			_label = new Label();
			_profileImage = new CachedImage();
		}

		/// <summary>
		/// Passes the width as the height constraint so the control measures as a square; a width
		/// constraint of 40 is measured against a height of 40.
		/// </summary>
		protected override Xamarin.Forms.SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			heightConstraint = widthConstraint;
			return base.OnMeasure(widthConstraint, heightConstraint);
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			if (propertyName == "BackgroundColor")
			{
				// Setting BackgroundColor to Transparent below re-enters this method with the same
				// property name; this check keeps that second pass from overwriting the card's
				// color.
				if (BackgroundColor != Color.Transparent)
				{
					_cardView.BackgroundColor = BackgroundColor;
					BackgroundColor = Color.Transparent;
				}
			}

			if (propertyName == "WidthRequest")
			{
				// Copies WidthRequest to the card and to this view's HeightRequest to keep them
				// square; with WidthRequest 60 the font becomes 24 and the corner radius 30, which
				// rounds the card into a circle.
				_cardView.HeightRequest = _cardView.WidthRequest = HeightRequest = WidthRequest;
				_label.FontSize = WidthRequest / 2.5;
				_cardView.HasShadow = false;
				_cardView.HorizontalOptions = LayoutOptions.Center;
				_cardView.VerticalOptions = LayoutOptions.Start;
				// Above 50 the padding is 1% of the width on every platform; at width 40 on iOS it
				// becomes 6.67 horizontally and 5 vertically, and elsewhere 0.4.
				if (WidthRequest > 50)
				{
					_cardView.Padding = new Thickness(WidthRequest * 0.01);
					_cardView.CornerRadius = (float)(WidthRequest * 0.5);
					_label.Margin = new Thickness(0, 0, 0, 0);
				}
				else
				{
					_cardView.Padding = CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS ? new Thickness(WidthRequest / 6, WidthRequest / 8) : new Thickness(WidthRequest * 0.01);
					_label.Margin = new Thickness(0, 0, 0, 0);
					_cardView.CornerRadius = (float)(WidthRequest * 0.5);
				}

				// The label reads Initials from this control itself rather than from an inherited
				// binding context.
				_label.SetBinding(Label.TextProperty, new Binding("Initials"));
				_label.BindingContext = this;
				_label.TextColor = Color.White;
				_label.FontAttributes = FontAttributes.Bold;
				_label.VerticalOptions = LayoutOptions.Center;
				_label.HorizontalOptions = LayoutOptions.Center;
				_label.Margin = new Thickness(0, 0, 0, 0);
				_label.IsVisible = true;

				_cardView.Content = _label;
				// If ProfileAvatar was handled before the width, the photo is already Content, so
				// it is only resized and the initials stay hidden.
				if (Content == _profileImage)
				{
					_profileImage.HeightRequest = _profileImage.WidthRequest = WidthRequest;
					_label.IsVisible = false;
				}
				else
					Content = _cardView;
			}

			if (propertyName == "ProfileAvatar")
			{
				// A null avatar, or one with no reduced images, falls back to the initials card.
				if (ProfileAvatar != null && ProfileAvatar.ReducedImages != null && ProfileAvatar.ReducedImages.Any())
				{
					// Prefers the 150x150 cropped rendition, otherwise the first one listed.
					var img = ProfileAvatar.ReducedImages.FirstOrDefault(p => p.ImageType == ReducedImageType.Dpi150X150Cropped);
					if (img == null)
						img = ProfileAvatar.ReducedImages.FirstOrDefault();

					_profileImage.Source = img.Url;
					_profileImage.IsVisible = true;
					_profileImage.Aspect = Aspect.AspectFill;
					_profileImage.HeightRequest = HeightRequest;
					_profileImage.WidthRequest = WidthRequest;
					_profileImage.Transformations.Add(new CircleTransformation());
					Content = _profileImage;
					_label.IsVisible = false;
				}
				else
				{
					_profileImage.IsVisible = false;
					_label.IsVisible = true;
					Content = _cardView;
				}
			}

			if (propertyName == "FirstName")
			{
				FirstName = FirstName;
				// Initials combine both names, so a change to either one recomputes them from the
				// current pair.
				Initials = Utils.GetInitials(FirstName, LastName);
			}

			if (propertyName == "LastName")
			{
				LastName = LastName;
				Initials = Utils.GetInitials(FirstName, LastName);
			}

			// Called last so PropertyChanged subscribers see the child views already updated.
			base.OnPropertyChanged(propertyName);
		}
	}
}
