/*
 * Draws a pill-shaped badge: a rounded box fills the layout, and a centred white label sits on top
 * of it. Both children are bound back to the badge's own Text, BoxColor and FontSize properties.
 * Text drives the rest through two converters: one hides the badge when the text is null or empty,
 * and the other widens it by a third of the base width for each character beyond the first. Each
 * property setter returns early on an unchanged value before raising a change notification.
 */
using System;
using System.Globalization;
using Capture.Common.Controls;
using Xamarin.Forms;

namespace Capture.Mobile.Controls
{
    public class Badge : AbsoluteLayout
    {
        public static readonly BindableProperty TextProperty =
                    BindableProperty.Create("Text", typeof(string), typeof(Badge), string.Empty);

        /// <summary>
        /// Badge Text - String. Defaults to string.empty.
        /// </summary>
        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }

            set
            {
                // Ordinal comparison means a change in letter case alone still counts as new text
                // and updates the label.
                if (String.Equals(this.Text, value, StringComparison.Ordinal))
                    return;

                this.SetValue(TextProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty BoxColorProperty =
            BindableProperty.Create("BoxColor", typeof(Color), typeof(Badge), Color.Default);

        /// <summary>
        /// Gets or sets the background color of the Badge box
        /// </summary>
        /// <value>The color of the box.</value>
        public Color BoxColor
        {
            get { return (Color)this.GetValue(BoxColorProperty); }
            set
            {
                if (this.BoxColor == value)
                    return;

                this.SetValue(BoxColorProperty, value);
                OnPropertyChanged();
            }
        }

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create("FontSize", typeof(double), typeof(Badge), (double)12);

        /// <summary>
        /// Badge Text FontSize - double - Defaults to 12
        /// </summary>
        public double FontSize
        {
            get
            {
                return (double)this.GetValue(FontSizeProperty);
            }
            set
            {
                if (this.FontSize == value)
                    return;

                this.SetValue(FontSizeProperty, value);
                OnPropertyChanged();
            }
        }

        protected RoundedBox Box;
        protected Label Label;

        public Badge()
        {
            // The height is copied from the width request once, here; later width changes from the
            // Text binding do not touch the height.
            HeightRequest = WidthRequest;

            // Half the height read at this moment gives semicircular ends for that height; the
            // radius is not rebound if the height changes later.
            Box = new RoundedBox { CornerRadius = HeightRequest / 2 };

            Box.SetBinding(BackgroundColorProperty, new Binding("BoxColor", source: this));
            // Proportional flags with a 0,0,1,1 rectangle make the box fill the whole layout; the
            // label below is placed the same way, so the two overlap exactly.
            this.Children.Add(Box, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            // FontSize here only seeds the label; the FontSize binding below keeps it in step
            // afterwards.
            Label = new Label
            {
                TextColor = Color.White,
                FontSize = FontSize,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };

            Label.SetBinding(Label.TextProperty, new Binding("Text", BindingMode.OneWay, source: this));
            Label.SetBinding(Label.FontSizeProperty, new Binding("FontSize", BindingMode.OneWay, source: this));
            this.Children.Add(Label, new Rectangle(0, 0, 1, 1), AbsoluteLayoutFlags.All);

            // The converter captures WidthRequest as it stands now as the one-character width, so
            // every later text change recomputes from that value, not from the current width.
            SetBinding(WidthRequestProperty, new Binding { Source = this, Path = "Text", Mode = BindingMode.OneWay, Converter = new BadgeWidthConverter(this.WidthRequest) });
            // Text defaults to an empty string, so a new badge stays hidden until it is given
            // text.
            SetBinding(IsVisibleProperty, new Binding { Source = this, Path = "Text", Mode = BindingMode.OneWay, Converter = new BadgeVisibleValueConverter() });
            // Set after the bindings exist, so the box picks up red through its BoxColor binding.
            BoxColor = Color.Red;
        }
    }

    public class BadgeVisibleValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value yields false, the same as null or empty text.
            return !string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class BadgeWidthConverter : IValueConverter
    {
        private readonly double baseWidth;
        private const double widthRatio = 0.33;

        public BadgeWidthConverter(double baseWidth)
        {
            this.baseWidth = baseWidth;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;

            // Null text and single characters keep the base width; longer text adds 33% per extra
            // character, e.g. base 20 with "123" gives 20 × (1 + 0.33 × 2) = 33.2.
            if (text != null && text.Length > 1)
                return this.baseWidth * (1 + (widthRatio * (text.Length - 1)));

            return this.baseWidth;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
