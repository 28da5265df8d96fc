/*
 * Wraps any item with a selection flag for list binding; both properties notify only when the
 * value actually changes.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels
{
    public class SelectableItem<TItem> : INotifyPropertyChanged
    {
        private TItem item;
        public TItem Item
        {
            get => item;
            set
            {
                // The static Equals boxes value-type items and compares them by value, so with
                // TItem as int, assigning 5 then 5 raises nothing.
                if (Equals(item, value))
                {
                    return;
                }
                item = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Item)));
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value)
                {
                    return;
                }
                isSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns through the setters, but no handler can be attached yet, so construction raises
        /// nothing observable.
        /// </summary>
        public SelectableItem(TItem item, bool isSelected)
        {
            Item = item;
            IsSelected = isSelected;
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
