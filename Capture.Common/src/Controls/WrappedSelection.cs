/*
 * Wraps any item together with a selection flag and precomputed avatar initials. PropertyChanged
 * is raised for each of the three properties only when the new value differs from the stored one,
 * so cells and selection handlers react to real changes and not to repeated writes.
 */
using System.ComponentModel;

namespace Capture.Common.Controls
{
    public class WrappedSelection<T> : INotifyPropertyChanged
    {
        private T _item;
        private bool _isSelected;
        private string _avatarInitials;

        public T Item
        {
            get { return _item; }
            set {
                if (Equals(_item, value))
                    return;

                _item = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Item)));
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set {
                // Example: setting IsSelected to true twice raises one event, because the second
                // write matches the stored value.
                if (_isSelected == value)
                    return;

                _isSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public string AvatarInitials
        {
            get { return _avatarInitials; }
            set {
                if (string.Equals(_avatarInitials, value))
                    return;

                _avatarInitials = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AvatarInitials)));
            }
        }

        /// <summary>
        /// Starts with an empty handler, so raising the event needs no subscriber.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = (o, e) => { };

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, eventArgs);
        }
    }
}
