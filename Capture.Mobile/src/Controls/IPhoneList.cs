/*
 * Lets the user pick items in a list. WrappedSelection pairs an item with an IsSelected flag and
 * raises PropertyChanged when either one changes. WrappedItemSelectionTemplate is a cell that
 * shows a label and a Switch bound to IsSelected, so the switch and the flag stay in step through
 * that notification. One constructor lets the caller choose the label's binding path. The other
 * binds to Item.FullName.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;

namespace Capture.Mobile.Controls
{
	public class WrappedSelection<T> : INotifyPropertyChanged
	{
		private T _item;
		private bool _isSelected;

		public T Item
		{ get { return _item; }
		  set
		  {
		    if (Equals(_item, value)) return;
		    _item = value;
		    this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(Item)));
		   }
		}

		public bool IsSelected
		{ get { return _isSelected; }
		  set { if (_isSelected == value) return;
		        if (_isSelected != value)
		     {
              _isSelected = value;
               this.OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
             } }
		}

        /// <summary>
        /// Because it starts as an empty delegate, the event is never null, and raising it needs no
        /// subscriber.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }

    public class WrappedItemSelectionTemplate : ViewCell
    {
        /// <summary>
        /// labelProperty is a binding path taken from the cell's binding context. The label style
        /// is looked up under the key Title in the application resources, so that key must exist.
        /// </summary>
        public WrappedItemSelectionTemplate(string labelProperty)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, new Binding(labelProperty));
            label.Style = (Style)Xamarin.Forms.Application.Current.Resources["Title"];
            label.TextColor = Color.Black;
            label.HeightRequest = 50;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.HorizontalTextAlignment = TextAlignment.Start;
            label.HorizontalOptions = LayoutOptions.StartAndExpand;

            var selected = new Switch()
            {
                HorizontalOptions = LayoutOptions.End
            };

            // The Switch's IsToggled binding is two-way by default, so flipping the switch writes
            // back to IsSelected.
            selected.SetBinding(Switch.IsToggledProperty, new Binding("IsSelected"));

            var layOut = new StackLayout() { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.FillAndExpand };

            layOut.Children.Add(label);
            layOut.Children.Add(selected);
            View = layOut;
        }

        public WrappedItemSelectionTemplate()
        {
            var label = new Label();
            // The path goes through Item, so this cell expects its binding context to be a
            // WrappedSelection whose item has a FullName.
            label.SetBinding(Label.TextProperty,new Binding("Item.FullName"));
            label.BackgroundColor = Color.Transparent;
            label.HeightRequest = 50;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.HorizontalTextAlignment = TextAlignment.Start;

            var selected = new Switch();
            selected.SetBinding(Switch.IsToggledProperty, new Binding("IsSelected"));

            var layOut = new RelativeLayout();
  // The label starts 5 in from the left and is 60 narrower than the cell. The switch starts 55
  // from the right edge. With a cell 320 wide, the label covers 5 to 265 and the switch starts at
  // 265, so they meet without overlap.
  layOut.Children.Add(label,Constraint.Constant(5),Constraint.Constant(5), Constraint.RelativeToParent(p => p.Width - 60), Constraint.Constant(50));
            layOut.Children.Add(selected, Constraint.RelativeToParent(p => p.Width - 55), Constraint.Constant(5), Constraint.Constant(50), Constraint.Constant(50));

            View = layOut;
        }


    }
}
