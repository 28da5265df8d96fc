using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// Row of dots, one per item of ItemsSource; the dot at Position shows SelectedIndicator and the
    /// others UnselectedIndicator. Both are names of images embedded in this assembly.
    /// </summary>
    public class CarouselIndicators : StackLayout
    {
        /// <summary>
        /// Unlike the other properties, ItemsSource has its own handler so it can track changes
        /// inside a collection that reports them.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(CarouselIndicators), null, propertyChanged: OnItemsSourceChanged);
        /// <summary>
        /// Every property made through Create rebuilds all the dots on any change, including a
        /// change of Position alone.
        /// </summary>
        public static readonly BindableProperty PositionProperty = Create("Position", typeof(int), 0);
        public static readonly BindableProperty IndicatorHeightProperty = Create("IndicatorHeight", typeof(double), 16d);
        public static readonly BindableProperty IndicatorWidthProperty = Create("IndicatorWidth", typeof(double), 16d);
        public static readonly BindableProperty SelectedIndicatorProperty = Create("SelectedIndicator", typeof(string), null);
        public static readonly BindableProperty UnselectedIndicatorProperty = Create("UnselectedIndicator", typeof(string), null);

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public int Position { get { return (int)GetValue(PositionProperty); } set { SetValue(PositionProperty, value); } }
        public double IndicatorHeight { get { return (double)GetValue(IndicatorHeightProperty); } set { SetValue(IndicatorHeightProperty, value); } }
        public double IndicatorWidth { get { return (double)GetValue(IndicatorWidthProperty); } set { SetValue(IndicatorWidthProperty, value); } }
        public string SelectedIndicator { get { return (string)GetValue(SelectedIndicatorProperty); } set { SetValue(SelectedIndicatorProperty, value); } }
        public string UnselectedIndicator { get { return (string)GetValue(UnselectedIndicatorProperty); } set { SetValue(UnselectedIndicatorProperty, value); } }

        public CarouselIndicators()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
        }

        static BindableProperty Create(string name, System.Type type, object defaultValue)
        {
            return BindableProperty.Create(name, type, typeof(CarouselIndicators), defaultValue,
                propertyChanged: (b, o, n) => ((CarouselIndicators)b).Build());
        }

        // A collection that reports changes keeps the dots in step with its items.
        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var indicators = (CarouselIndicators)bindable;
            // Unhooking the old collection stops a replaced source from still rebuilding this
            // control when it changes later.
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= indicators.OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += indicators.OnItemsChanged;
            indicators.Build();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        void Build()
        {
            // Rebuilding from nothing discards the old images, so no per-dot state survives a
            // change.
            Children.Clear();
            // The whole source is enumerated on every rebuild just to count it; a null source
            // gives zero dots.
            var count = ItemsSource?.Cast<object>().Count() ?? 0;
            for (var i = 0; i < count; i++)
            {
                // A Position outside 0 to count-1 matches no dot, so every dot shows
                // UnselectedIndicator.
                var name = i == Position ? SelectedIndicator : UnselectedIndicator;
                Children.Add(new Image
                {
                    Source = name == null ? null : ImageSource.FromResource(name, typeof(CarouselIndicators).Assembly),
                    HeightRequest = IndicatorHeight,
                    WidthRequest = IndicatorWidth
                });
            }
        }
    }
}
