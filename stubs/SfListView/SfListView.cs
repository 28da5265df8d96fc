// Stand-in for Syncfusion SfListView (not served here): a Xamarin.Forms view that shows its ItemsSource, one row an
// item, through ItemTemplate. A right swipe on a row (its SwipeGestureRecognizer) raises SwipeStarted, which may
// cancel it; otherwise it opens the row's LeftSwipeTemplate view, SwipeOffset wide, beside the item and raises
// SwipeEnded. ResetSwipe closes the open swipe view. Rows take the height of their content; SelectionMode and
// SelectionBackgroundColor are kept as set, as the app reads no selection from the list.
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum AutoFitMode { None, Height }

    public enum SelectionMode { None, Single, Multiple }

    public class SwipeStartedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public object ItemData { get; internal set; }
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView),
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).OnItemsSourceChanged(oldValue as INotifyCollectionChanged, newValue as INotifyCollectionChanged));

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView),
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).Refresh());

        public static readonly BindableProperty LeftSwipeTemplateProperty = BindableProperty.Create(nameof(LeftSwipeTemplate), typeof(DataTemplate), typeof(SfListView),
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).Refresh());

        public static readonly BindableProperty AllowSwipingProperty = BindableProperty.Create(nameof(AllowSwiping), typeof(bool), typeof(SfListView), false);

        public static readonly BindableProperty SwipeOffsetProperty = BindableProperty.Create(nameof(SwipeOffset), typeof(double), typeof(SfListView), 0d);

        public static readonly BindableProperty ItemSpacingProperty = BindableProperty.Create(nameof(ItemSpacing), typeof(Thickness), typeof(SfListView), default(Thickness),
            propertyChanged: (bindable, oldValue, newValue) => ((SfListView)bindable).Refresh());

        public static readonly BindableProperty AutoFitModeProperty = BindableProperty.Create(nameof(AutoFitMode), typeof(AutoFitMode), typeof(SfListView), AutoFitMode.None);

        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);

        public static readonly BindableProperty SelectionBackgroundColorProperty = BindableProperty.Create(nameof(SelectionBackgroundColor), typeof(Color), typeof(SfListView), Color.Default);

        readonly StackLayout _rows = new StackLayout { Spacing = 0 };
        View _openSwipe;

        public SfListView()
        {
            Content = _rows;
        }

        public event EventHandler<SwipeStartedEventArgs> SwipeStarted;

        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public DataTemplate LeftSwipeTemplate
        {
            get => (DataTemplate)GetValue(LeftSwipeTemplateProperty);
            set => SetValue(LeftSwipeTemplateProperty, value);
        }

        public bool AllowSwiping
        {
            get => (bool)GetValue(AllowSwipingProperty);
            set => SetValue(AllowSwipingProperty, value);
        }

        public double SwipeOffset
        {
            get => (double)GetValue(SwipeOffsetProperty);
            set => SetValue(SwipeOffsetProperty, value);
        }

        public Thickness ItemSpacing
        {
            get => (Thickness)GetValue(ItemSpacingProperty);
            set => SetValue(ItemSpacingProperty, value);
        }

        public AutoFitMode AutoFitMode
        {
            get => (AutoFitMode)GetValue(AutoFitModeProperty);
            set => SetValue(AutoFitModeProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public Color SelectionBackgroundColor
        {
            get => (Color)GetValue(SelectionBackgroundColorProperty);
            set => SetValue(SelectionBackgroundColorProperty, value);
        }

        /// <summary>
        /// The animated argument is ignored: the open swipe view is hidden at once, where
        /// SfListView slides it shut when asked to animate.
        /// </summary>
        public void ResetSwipe(bool animated)
        {
            if (_openSwipe != null)
            {
                _openSwipe.IsVisible = false;
                _openSwipe = null;
            }
        }

        void OnItemsSourceChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= OnItemsChanged;
            }
            if (newItems != null)
            {
                newItems.CollectionChanged += OnItemsChanged;
            }
            Refresh();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        void Refresh()
        {
            _openSwipe = null;
            _rows.Children.Clear();
            if (ItemsSource == null)
            {
                return;
            }
            foreach (var item in ItemsSource)
            {
                _rows.Children.Add(CreateRow(item));
            }
        }

        View CreateRow(object item)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0, Margin = ItemSpacing, BindingContext = item };
            var swipeView = Create(LeftSwipeTemplate, item);
            if (swipeView != null)
            {
                swipeView.IsVisible = false;
                row.Children.Add(swipeView);
            }
            var itemView = Create(ItemTemplate, item) ?? new Label { Text = item?.ToString() };
            itemView.HorizontalOptions = LayoutOptions.FillAndExpand;
            row.Children.Add(itemView);

            var swipe = new SwipeGestureRecognizer { Direction = SwipeDirection.Right };
            swipe.Swiped += (sender, e) => OnSwiped(item, swipeView);
            row.GestureRecognizers.Add(swipe);
            return row;
        }

        void OnSwiped(object item, View swipeView)
        {
            if (!AllowSwiping || swipeView == null)
            {
                return;
            }
            var started = new SwipeStartedEventArgs { ItemData = item };
            SwipeStarted?.Invoke(this, started);
            if (started.Cancel)
            {
                return;
            }
            ResetSwipe(false);
            swipeView.WidthRequest = SwipeOffset;
            swipeView.IsVisible = true;
            _openSwipe = swipeView;
            SwipeEnded?.Invoke(this, new SwipeEndedEventArgs { ItemData = item });
        }

        static View Create(DataTemplate template, object item)
        {
            var content = (template as DataTemplateSelector)?.SelectTemplate(item, null).CreateContent() ?? template?.CreateContent();
            var view = content as View ?? (content as ViewCell)?.View;
            if (view != null)
            {
                view.BindingContext = item;
            }
            return view;
        }
    }
}
