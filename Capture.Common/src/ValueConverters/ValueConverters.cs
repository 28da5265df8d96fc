using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Capture.Mobile.Shared.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Common.ValueConverters
{
    /// <summary>
    /// One-way converter that XAML can also write as a markup extension, {prefix:Name}.
    /// </summary>
    public abstract class MarkupConverter : IValueConverter, IMarkupExtension
    {
        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        public object ProvideValue(IServiceProvider serviceProvider) => this;
    }

    /// <summary>The number of items; null counts as 0.</summary>
    public class CollectionCountConverter : MarkupConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (value as IEnumerable)?.Cast<object>().Count() ?? 0;
    }

    public class NegateBooleanConverter : MarkupConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool b && b);
    }

    /// <summary>True when the value has text (a null or "" value has none).</summary>
    public class NotNullOrEmptyToBooleanConverter : MarkupConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !string.IsNullOrEmpty(value?.ToString());
    }

    public class NullOrEmptyToBooleanConverter : MarkupConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => string.IsNullOrEmpty(value?.ToString());
    }

    public class NotNullToBooleanConverter : MarkupConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value != null;
    }

    public class NullToBooleanConverter : MarkupConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value == null;
    }

    /// <summary>True for a collection holding at least one item.</summary>
    public class NotNullOrEmptyCollectionToBooleanConverter : MarkupConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => (value as IEnumerable)?.Cast<object>().Any() ?? false;
    }

    /// <summary>
    /// A date as its age: "Just now", then minutes, hours and days ago; from a week on, "dd MMM yyyy".
    /// </summary>
    public class RelativeDateConverter : MarkupConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
                return string.Empty;

            var age = (date.Kind == DateTimeKind.Utc ? DateTime.UtcNow : DateTime.Now) - date;
            if (age.TotalDays >= 7)
                return date.ToString("dd MMM yyyy", culture);
            if (age.TotalDays >= 1)
                return Ago((int)age.TotalDays, "day");
            if (age.TotalHours >= 1)
                return Ago((int)age.TotalHours, "hour");
            if (age.TotalMinutes >= 1)
                return Ago((int)age.TotalMinutes, "minute");
            return "Just now";
        }

        static string Ago(int count, string unit) => $"{count} {unit}{(count == 1 ? "" : "s")} ago";
    }

    /// <summary>
    /// A date within the last day as its age, as RelativeDateConverter gives it; an older one as "dd MMM yyyy".
    /// </summary>
    public class RelativeDateTo_dd_MMM_yyyy_Converter : MarkupConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
                return string.Empty;

            var age = (date.Kind == DateTimeKind.Utc ? DateTime.UtcNow : DateTime.Now) - date;
            return age.TotalDays < 1
                ? new RelativeDateConverter().Convert(value, targetType, parameter, culture)
                : date.ToString("dd MMM yyyy", culture);
        }
    }

    /// <summary>A date in the device culture's short date form.</summary>
    public class LocalisedDateConverter : MarkupConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DateTime date ? date.ToString("d", CultureInfo.CurrentCulture) : string.Empty;
    }

    /// <summary>A day as "ddd dd MMM yyyy", e.g. "Mon 14 Dec 2026".</summary>
    public class FormattedDate : MarkupConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DateTime date ? date.ToString("ddd dd MMM yyyy", culture) : string.Empty;
    }

    /// <summary>Images fill their frame; every other file type's thumbnail fits inside it.</summary>
    public class FileTypeToAspectConverter : MarkupConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is FileType type && type == FileType.Image ? Aspect.AspectFill : Aspect.AspectFit;
    }
}
