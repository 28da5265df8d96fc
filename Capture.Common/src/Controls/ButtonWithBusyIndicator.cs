/*
 * Stacks a Button above an ActivityIndicator and exposes bindable Btn* properties that are
 * forwarded to the inner Button, plus ShowLoading to swap which of the two is visible. Forwarding
 * happens by property name in the OnPropertyChanged override. Values set through bindings go
 * through SetValue rather than the CLR setters, and this way they still reach the button. The
 * indicator is created already running, and only its visibility changes afterwards.
 */
using System;
using Xamarin.Forms;
using System.Windows.Input;
using System.Runtime.CompilerServices;


namespace Capture.Common.Controls
{
	public class ButtonWithBusyIndicator : StackLayout
	{

		/// <summary>
		/// Defaults are never forwarded because OnPropertyChanged only runs on a change, so until
		/// this is set the indicator keeps the White given in the constructor.
		/// </summary>
		public static readonly BindableProperty BusyIndicatorColorProperty =
			BindableProperty.Create("BusyIndicatorColor", typeof(Color), typeof(ButtonWithBusyIndicator), defaultValue: new Color(), defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty ShowLoadingProperty =
			BindableProperty.Create("ShowLoading", typeof(bool), typeof(ButtonWithBusyIndicator), defaultValue: false, defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty InlineButtonProperty =
			BindableProperty.Create("InlineButton", typeof(bool), typeof(ButtonWithBusyIndicator), defaultValue: false, defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty BtnTextProperty =
			BindableProperty.Create("BtnText", typeof(string), typeof(ButtonWithBusyIndicator), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty BtnImageProperty =
			BindableProperty.Create("BtnImage", typeof(ImageSource), typeof(ButtonWithBusyIndicator), defaultValue: null, defaultBindingMode: BindingMode.OneWay);


		public static readonly BindableProperty BtnStyleProperty =
			BindableProperty.Create("BtnStyle", typeof(Style), typeof(ButtonWithBusyIndicator), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty BtnClickProperty =
			BindableProperty.Create("BtnClick", typeof(System.Windows.Input.ICommand), typeof(ButtonWithBusyIndicator), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

		public static readonly BindableProperty BtnParamProperty =
			BindableProperty.Create("BtnParam", typeof(object), typeof(ButtonWithBusyIndicator), defaultValue: null, defaultBindingMode: BindingMode.OneWay);


		private StackLayout mainLayOut;
		public StackLayout MainlayOut
		{
			get { return mainLayOut; }

			set
			{
				if (object.Equals(mainLayOut, value))
					return;

				mainLayOut = value;
				OnPropertyChanged();
			}


		}

		private Button btn;
		/// <summary>
		/// The inner button that every Btn* property is forwarded to.
		/// </summary>
		public Button Btn
		{
			get { return btn; }
			set
			{
				if (object.Equals(btn, value))
					return;

				btn = value;
				OnPropertyChanged();
			}

		}

		private ActivityIndicator loading;
		public ActivityIndicator Loading
		{
			get { return loading; }
			set
			{
				if (object.Equals(loading, value))
					return;

				loading = value;
				OnPropertyChanged();
			}
		}


		public ButtonWithBusyIndicator()
		{
			// Setting BackgroundColor, Btn and Loading here runs OnPropertyChanged while Btn or
			// Loading may still be null, which does no harm because none of these names is handled
			// there.
			this.BackgroundColor = Color.Transparent;

			Btn = new Button();

			// Hidden but already running, so ShowLoading only needs to toggle IsVisible.
			Loading = new ActivityIndicator
			{
				IsVisible = false,
				WidthRequest = 100,
				IsRunning = true,
				Color = Color.White
			};

			this.HorizontalOptions = LayoutOptions.FillAndExpand;

			// The button is added first, so in this vertical stack it sits above the indicator;
			// ShowLoading keeps only one of them visible at a time.
			this.Children.Add(Btn);

			this.Children.Add(Loading);
		}

		public Boolean ShowLoading
		{
			get { return (Boolean)GetValue(ShowLoadingProperty); }
			set
			{
				if (ShowLoading == value)
					return;

				SetValue(ShowLoadingProperty, value);
				OnPropertyChanged();
			}
		}

		public Boolean InlineButton
		{
			get { return (Boolean)GetValue(InlineButtonProperty); }
			set
			{
				if (InlineButton == value)
					return;

				// Applies the 35 height immediately for direct assignments; the matching branch in
				// OnPropertyChanged covers values set by a binding.
				if (value)
				{
					Btn.HeightRequest = 35;
				}

				SetValue(InlineButtonProperty, value);
				OnPropertyChanged();
			}
		}

		public String BtnText
		{
			get { return (String)GetValue(BtnTextProperty); }
			set
			{

				if (string.Equals(BtnText, value, StringComparison.CurrentCulture))
					return;

				SetValue(BtnTextProperty, value);
				OnPropertyChanged();
			}
		}

		public Style BtnStyle
		{
			get { return (Style)GetValue(BtnStyleProperty); }
			set
			{
				if (object.Equals(BtnStyle, value))
					return;

				SetValue(BtnStyleProperty, value);
				OnPropertyChanged();
			}
		}

		public System.Windows.Input.ICommand BtnClick
		{
			get { return (System.Windows.Input.ICommand)GetValue(BtnClickProperty); }
			set
			{
				if (object.Equals(BtnClick, value))
					return;

				SetValue(BtnClickProperty, value);
				OnPropertyChanged();
			}
		}

		public object BtnParam
		{
			get { return (object)GetValue(BtnParamProperty); }
			set
			{
				if (object.Equals(BtnParam, value))
					return;

				SetValue(BtnParamProperty, value);
				OnPropertyChanged();
			}
		}

		public ImageSource BtnImage
		{
			get { return (ImageSource)GetValue(BtnImageProperty); }
			set
			{
				if (object.Equals(BtnImage, value))
					return;

				SetValue(BtnImageProperty, value);
				OnPropertyChanged();
			}
		}
		public Color BusyIndicatorColor
		{
			get { return (Color)GetValue(BusyIndicatorColorProperty); }
			set
			{
				if (BusyIndicatorColor == value)
					return;

				SetValue(BusyIndicatorColorProperty, value);
				OnPropertyChanged();
			}
		}



		protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{

			// True hides the button and shows the spinner; false restores the button.
			if (propertyName == "ShowLoading")
			{
				Loading.IsVisible = ShowLoading;
				Btn.IsVisible = !ShowLoading;
			}

			if (propertyName == "BtnText")
			{
				Btn.Text = BtnText;
			}

			if (propertyName == "BtnStyle")
			{
				Btn.Style = BtnStyle;
			}

			if (propertyName == "BtnClick")
			{
				// The command and BtnParam pass straight through, so the inner Button's enabled
				// state follows the command's CanExecute.
				Btn.Command = BtnClick;
			}

			if (propertyName == "BtnParam")
			{
				Btn.CommandParameter = BtnParam;
			}

			if (propertyName == "BtnImage")
			{
				// The cast throws InvalidCastException for an ImageSource that is not a
				// FileImageSource; null passes through and clears the image.
				Btn.Image = (FileImageSource)BtnImage;
			}

			if (propertyName == "BusyIndicatorColor")
			{
				Loading.Color = BusyIndicatorColor;
			}

			if (propertyName == "InlineButton")
			{
				if (InlineButton)
				{
					Btn.HeightRequest = 35;
				}
			}

			// Called after forwarding so PropertyChanged subscribers see the inner controls
			// already updated.
			base.OnPropertyChanged(propertyName);
		}



	}

}
