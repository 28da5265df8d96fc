// Stand-in for DLToolkit FlowListView (not served here): a Xamarin.Forms ListView that shows FlowItemsSource in rows
// of FlowColumnCount columns (fewer once the view is too narrow for columns of FlowColumnMinWidth), each item through
// FlowColumnTemplate. A tap on an item sets FlowLastTappedItem and runs FlowItemTappedCommand with the item.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        public static readonly BindableProperty FlowItemsSourceProperty = BindableProperty.Create(nameof(FlowItemsSource), typeof(IList), typeof(FlowListView),
            propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).OnFlowItemsSourceChanged(oldValue as INotifyCollectionChanged, newValue as INotifyCollectionChanged));

        public static readonly BindableProperty FlowColumnCountProperty = BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1,
            propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).Refresh());

        public static readonly BindableProperty FlowColumnMinWidthProperty = BindableProperty.Create(nameof(FlowColumnMinWidth), typeof(double), typeof(FlowListView), 0d,
            propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).Refresh());

        public static readonly BindableProperty FlowColumnTemplateProperty = BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView),
            propertyChanged: (bindable, oldValue, newValue) => ((FlowListView)bindable).Refresh());

        public static readonly BindableProperty FlowItemTappedCommandProperty = BindableProperty.Create(nameof(FlowItemTappedCommand), typeof(ICommand), typeof(FlowListView));

        public static readonly BindableProperty FlowLastTappedItemProperty = BindableProperty.Create(nameof(FlowLastTappedItem), typeof(object), typeof(FlowListView));

        int _columns;

        public FlowListView()
        {
            SelectionMode = ListViewSelectionMode.None;
            ItemTemplate = new DataTemplate(() => new RowCell(this));
        }

        public IList FlowItemsSource
        {
            get => (IList)GetValue(FlowItemsSourceProperty);
            set => SetValue(FlowItemsSourceProperty, value);
        }

        public int FlowColumnCount
        {
            get => (int)GetValue(FlowColumnCountProperty);
            set => SetValue(FlowColumnCountProperty, value);
        }

        public double FlowColumnMinWidth
        {
            get => (double)GetValue(FlowColumnMinWidthProperty);
            set => SetValue(FlowColumnMinWidthProperty, value);
        }

        public DataTemplate FlowColumnTemplate
        {
            get => (DataTemplate)GetValue(FlowColumnTemplateProperty);
            set => SetValue(FlowColumnTemplateProperty, value);
        }

        public ICommand FlowItemTappedCommand
        {
            get => (ICommand)GetValue(FlowItemTappedCommandProperty);
            set => SetValue(FlowItemTappedCommandProperty, value);
        }

        public object FlowLastTappedItem
        {
            get => GetValue(FlowLastTappedItemProperty);
            set => SetValue(FlowLastTappedItemProperty, value);
        }

        int Columns => Width > 0 && FlowColumnMinWidth > 0
            ? Math.Max(1, Math.Min(FlowColumnCount, (int)(Width / FlowColumnMinWidth)))
            : Math.Max(1, FlowColumnCount);

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (Columns != _columns)
            {
                Refresh();
            }
        }

        void OnFlowItemsSourceChanged(INotifyCollectionChanged oldItems, INotifyCollectionChanged newItems)
        {
            if (oldItems != null)
            {
                oldItems.CollectionChanged -= OnFlowItemsChanged;
            }
            if (newItems != null)
            {
                newItems.CollectionChanged += OnFlowItemsChanged;
            }
            Refresh();
        }

        void OnFlowItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => Refresh();

        // Each row of the list is the run of items that share it.
        void Refresh()
        {
            _columns = Columns;
            var items = FlowItemsSource?.Cast<object>().ToList() ?? new List<object>();
            ItemsSource = Enumerable.Range(0, (items.Count + _columns - 1) / _columns)
                .Select(row => items.Skip(row * _columns).Take(_columns).ToList())
                .ToList();
        }

        /// <summary>
        /// A tap only runs the command. DLToolkit FlowListView also raises its FlowItemTapped
        /// event, which this stub does not have.
        /// </summary>
        void OnItemTapped(object item)
        {
            FlowLastTappedItem = item;
            var command = FlowItemTappedCommand;
            if (command != null && command.CanExecute(item))
            {
                command.Execute(item);
            }
        }

        class RowCell : ViewCell
        {
            readonly FlowListView _owner;

            public RowCell(FlowListView owner)
            {
                _owner = owner;
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();
                var grid = new Grid { ColumnSpacing = 0 };
                for (var column = 0; column < _owner._columns; column++)
                {
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                }
                var items = BindingContext as IList ?? new List<object>();
                for (var column = 0; column < items.Count; column++)
                {
                    var item = items[column];
                    var template = _owner.FlowColumnTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, _owner) : _owner.FlowColumnTemplate;
                    var content = template?.CreateContent();
                    var view = content as View ?? (content as ViewCell)?.View;
                    if (view == null)
                    {
                        continue;
                    }
                    view.BindingContext = item;
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (sender, e) => _owner.OnItemTapped(item);
                    view.GestureRecognizers.Add(tap);
                    grid.Children.Add(view, column, 0);
                }
                View = grid;
            }
        }
    }
}
