/*
 * Draws a circular badge: a RoundedBox filled with BoxColor, with bold white Text centered over
 * it, both stretched over the whole AbsoluteLayout. Nothing is added to the layout until
 * WidthRequest changes. That handler makes the control square, rounds the box into a circle and
 * adds each child once. The nested converters let callers hide the badge when Text is empty and
 * widen it for longer text.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Capture.Common.Controls
{
    public class Badge : AbsoluteLayout
    {
        readonly Label _label;
        readonly RoundedBox _box;

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(Badge), defaultValue: "", defaultBindingMode: BindingMode.OneWay);
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set
            {
                if (string.Equals(Text, value, StringComparison.CurrentCulture))
                    return;

                SetValue(TextProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty BoxColorProperty =
        BindableProperty.Create("BoxColor", typeof(Color), typeof(Badge), defaultValue: Color.Default, defaultBindingMode: BindingMode.OneWay);
        public Color BoxColor
        {
            get { return (Color)GetValue(BoxColorProperty); }
            set
            {
                if (BoxColor == value)
                    return;

                SetValue(BoxColorProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create("FontSize", typeof(double), typeof(Badge), defaultValue: 12d, defaultBindingMode: BindingMode.OneWay);
        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set
            {
                if (FontSize == value)
                    return;

                SetValue(FontSizeProperty, value);
                OnPropertyChanged();
            }
        }

        public Badge()
        {
            _box = new RoundedBox();
            _label = new Label();
        }

        /// <summary>
        /// Replaces the height constraint with the width so the badge measures as a square.
        /// </summary>
        protected override Xamarin.Forms.SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            heightConstraint = widthConstraint;
            return base.OnMeasure(widthConstraint, heightConstraint);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (propertyName == "WidthRequest")
            {
                // With WidthRequest 24, the height becomes 24, the corner radius 12 and the font
                // size 9.6.
                _box.HeightRequest = _box.WidthRequest = HeightRequest = WidthRequest;
                _box.CornerRadius = HeightRequest / 2;
                // A binding with an explicit source ties the box color to this badge regardless of
                // the box's BindingContext.
                _box.SetBinding(RoundedBox.BackgroundColorProperty, new Binding("BoxColor", source: this));

                // The Contains checks keep later WidthRequest changes from adding the box or label
                // a second time.
                if (!Children.Contains(_box))
                    Children.Add(_box, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

                _label.SetBinding(Label.TextProperty, new Binding("Text"));
                _label.BindingContext = this;
                _label.TextColor = Color.White;
                _label.FontSize = WidthRequest / 2.5;
                _label.FontAttributes = FontAttributes.Bold;
                _label.VerticalOptions = LayoutOptions.Center;
                _label.HorizontalOptions = LayoutOptions.Center;
                _label.Margin = new Thickness(0, 0, 0, 0);
                _label.IsVisible = true;

                if (!Children.Contains(_label))
                    Children.Add(_label, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);
            }

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Returns true only for a non-empty string; null, empty or non-string values give false.
        /// ConvertBack throws, so it suits one-way bindings only.
        /// </summary>
        public class BadgeVisibleValueConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return !string.IsNullOrEmpty(value as string);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Maps Text to a badge width that grows by a third of baseWidth for each character after
        /// the first; ConvertBack throws, so it is one-way only.
        /// </summary>
        public class BadgeWidthConverter : IValueConverter
        {
            private readonly double baseWidth;
            private const double widthRatio = 0.33;

            public BadgeWidthConverter(double baseWidth)
            {
                this.baseWidth = baseWidth;
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                var str = value as string;
                if (str != null && str.Length > 1)
                {
                    // With baseWidth 20 and text "123", the width is 20 * (1 + 0.33 * 2) = 33.2;
                    // null, empty or one-character text keeps 20.
                    return baseWidth * (1d + widthRatio * (str.Length - 1)); 
                }
                return baseWidth; 
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
}
