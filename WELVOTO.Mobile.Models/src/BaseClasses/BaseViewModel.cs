/*
 * Gives view models property-change notification through INotifyPropertyChanged, along with a
 * shared IsBusy flag. RaisePropertyChanged uses the caller's member name unless a name is passed.
 * SetField stores a new value only when it differs from the old one. It then raises the event for
 * that property and for any extra named properties, and finally runs an optional callback.
 */
using System.Collections.Generic;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WELVOTO.Mobile.Models.BaseClasses
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {       
        private bool _isbusy;
        
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(
                this,
                new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false without raising anything when the default comparer finds the values equal.
        /// A null additionalprops list adds no extra events.
        /// </summary>
        bool SetField<T>(ref T field, T value, Action action = null, IEnumerable<string> additionalprops = null,
            [CallerMemberName] String propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            RaisePropertyChanged(propertyName);
            if (additionalprops != null) foreach (var property in additionalprops) RaisePropertyChanged(property);
            action?.Invoke();
            return true;
        }
        #region Busy
        public bool IsBusy
        {
            get
            {
                return _isbusy;
            }
            set
            {
                if (_isbusy == value)
                    return;

                SetField(ref _isbusy, value);
                RaisePropertyChanged(nameof(IsBusy));
            }
        }
        #endregion
    }
}
