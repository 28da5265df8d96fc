/*
 * Shows a list of employees with an on/off switch per row and reports selection changes through
 * two commands instead of editing the selected set. Setting ItemSource or SelectedEmployees runs
 * SetUpEmployees. That method wraps each employee in a WrappedSelection, marks the wrappers whose
 * Id is in SelectedEmployees and hands them to the list. Tapping a row or flipping its switch
 * changes the wrapper's IsSelected, and a handler attached during setup turns that change into an
 * OnEmployeeAdded or OnEmployeeRemoved call carrying the EmployeeSummary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Capture.Mobile.Shared.ReadModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeSelection : ContentView
    {
        private List<WrappedSelection<EmployeeSummary>> _wrappedItems;
        public ICommand OnEmployeeAdded
        {
            get { return (ICommand)GetValue(OnEmployeeAddedProperty); }
            set { if (Equals(OnEmployeeAdded, value)) return;
                SetValue(OnEmployeeAddedProperty, value);
                OnPropertyChanged(nameof(OnEmployeeAdded)); }
        }

        public ICommand OnEmployeeRemoved
        {
            get { return (ICommand)GetValue(OnEmployeeRemovedProperty); }
            set {
                if (Equals(OnEmployeeRemoved, value)) return;
                SetValue(OnEmployeeRemovedProperty, value);
                OnPropertyChanged(nameof(OnEmployeeRemoved));
            }
        }

        public List<WrappedSelection<EmployeeSummary>> WrappedItems
        {
            get { return _wrappedItems; }
            set {
                if (Equals(_wrappedItems, value)) return;
                _wrappedItems = value;
                OnPropertyChanged(nameof(WrappedItems));
            }
        }

        public EmployeeSelection()
        {
            InitializeComponent();

            // A tap flips the wrapper's IsSelected and then clears the list selection, so the same
            // row raises ItemSelected again on its next tap; the reset itself fires the event with
            // a null item, which the early return ignores.
            LstEmployees.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null)
                    return;

                var item = (WrappedSelection<EmployeeSummary>)e.SelectedItem;
                item.IsSelected = !item.IsSelected;

                ((ListView)sender).SelectedItem = null;
            };

            // Cell bindings resolve against the row's WrappedSelection, so employee fields go
            // through the Item. prefix while IsSelected is read from the wrapper itself.
            LstEmployees.ItemTemplate = new DataTemplate(() =>
            {
                return new WrappedSelectionTemplate("Item.Avatar",
                    "Item.DisplayName",
                    nameof(WrappedSelection<EmployeeSummary>.IsSelected),
                    "Item.AvatarBackgroundColor");
            });
        }

        /// <summary>
        /// Rebuilds all rows from ItemSource, sorted by FirstName. A null or empty ItemSource
        /// returns at once and leaves WrappedItems and the list as they were. A null
        /// SelectedEmployees starts every row unselected.
        /// </summary>
        public void SetUpEmployees()
        {
            if (ItemSource != null && ItemSource.Any())
            {
                WrappedItems = ItemSource.OrderBy(e => e.FirstName)
                    .Select(
                        item => new WrappedSelection<EmployeeSummary>
                        {
                            Item = item, IsSelected = SelectedEmployees != null && SelectedEmployees.Contains(item.Id),
                            AvatarInitials = Common.Utils.GetInitials(item.FirstName, item.LastName)
                        }).ToList();

                foreach (var item in WrappedItems)
                {
                    // The membership checks keep commands in step with SelectedEmployees: a row
                    // switched on whose Id is already listed fires nothing, and neither does a row
                    // switched off whose Id is absent, or any row while SelectedEmployees is null.
                    // Example: Ann's Id is listed, so her row starts on; a tap turns it off, her
                    // Id is present, so OnEmployeeRemoved runs with her summary. This class never
                    // writes SelectedEmployees itself.
                    item.PropertyChanged += ((o, e) =>
                    {
                        if(e.PropertyName != nameof(WrappedSelection<EmployeeSummary>.IsSelected))
                            return;

                        var wrapped = (WrappedSelection<EmployeeSummary>)o;
                        if (wrapped.IsSelected)
                        {
                            if (SelectedEmployees == null ||
                                SelectedEmployees.Any(x => x == wrapped.Item.Id))
                                return;

                            OnEmployeeAdded?.Execute(wrapped.Item);
                        }
                        else
                        {
                            if (SelectedEmployees == null ||
                                !SelectedEmployees.Any(x => x == wrapped.Item.Id))
                                return;

                            OnEmployeeRemoved?.Execute(wrapped.Item);
                        }
                    });
                }

                LstEmployees.ItemsSource = WrappedItems;
            }
        }

        /// <summary>
        /// This property and SelectedEmployeesProperty both call ItemsChanged on change, so
        /// replacing either set rebuilds every row; the empty default counts as nothing to show.
        /// </summary>
        public static readonly BindableProperty ItemSourceProperty = BindableProperty.Create(
        "ItemSource", typeof(IEnumerable<EmployeeSummary>), typeof(EmployeeSelection), Enumerable.Empty<EmployeeSummary>(),
        BindingMode.TwoWay, null, ItemsChanged);

        public static readonly BindableProperty OnEmployeeAddedProperty = BindableProperty.Create(
        "OnEmployeeAdded", typeof(ICommand), typeof(EmployeeSelection), null,
        BindingMode.TwoWay, null);

        public static readonly BindableProperty OnEmployeeRemovedProperty = BindableProperty.Create(
        "OnEmployeeRemoved", typeof(ICommand), typeof(EmployeeSelection), null,
        BindingMode.TwoWay, null);

        public static readonly BindableProperty SelectedEmployeesProperty = BindableProperty.Create(
        "SelectedEmployees", typeof(IEnumerable<Guid>), typeof(EmployeeSelection), Enumerable.Empty<Guid>(),
        BindingMode.TwoWay, null, ItemsChanged);

        /// <summary>
        /// Shared change callback; handlers on the discarded wrappers stay attached to those
        /// objects.
        /// </summary>
        static void ItemsChanged(object bindable, object oldValue, object newValue)
        {
            var control = bindable as EmployeeSelection;
            control?.SetUpEmployees();
        }

        public IEnumerable<EmployeeSummary> ItemSource
        {
            get { return (IEnumerable<EmployeeSummary>)GetValue(ItemSourceProperty); }
            set { if (Equals(ItemSource, value)) return;
                SetValue(ItemSourceProperty, value);
                OnPropertyChanged(nameof(ItemSource)); }
        }

        public IEnumerable<Guid> SelectedEmployees
        {
            get { return (IEnumerable<Guid>)GetValue(SelectedEmployeesProperty); }
            set {
                if (Equals(SelectedEmployees, value)) return;
                SetValue(SelectedEmployeesProperty, value);
                OnPropertyChanged(nameof(SelectedEmployees));
            }
        }
    }
}
