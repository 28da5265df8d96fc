/*
 * Bindable action entry for Xamarin.Forms views. Each settable property stores its value and
 * raises PropertyChanged with that property's name only when the new value differs from the stored
 * one, so bindings refresh without redundant notifications. Child entries carry only an image and
 * a command and raise no change events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels
{
    public class ActionItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string label;
        public string Label
        {
            get => label;
            set
            {
                // string.Equals is ordinal and case-sensitive, and two nulls count as equal, so
                // assigning null twice raises nothing.
                if (string.Equals(label, value))
                {
                    return;
                }
                label = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Label)));
            }
        }

        private ImageSource image;
        public ImageSource Image
        {
            get => image;
            set
            {
                // The static object.Equals handles null on either side and then defers to the
                // instance's own Equals, which falls back to reference identity when the type does
                // not override it.
                if (Equals(image, value))
                {
                    return;
                }
                image = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Image)));
            }
        }

        private Type targetType;
        public Type TargetType
        {
            get => targetType;
            set
            {
                if (Equals(targetType, value))
                {
                    return;
                }
                targetType = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(TargetType)));
            }
        }

        private ICommand command;
        public ICommand Command
        {
            get => command;
            set
            {
                if (Equals(command, value))
                {
                    return;
                }
                command = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Command)));
            }
        }

        private int fontSizeOverride;
        public int FontSizeOverride
        {
            get => fontSizeOverride;
            set
            {
                // Both ints are boxed for object.Equals, so this is still a value comparison: 12
                // then 12 raises nothing, while 12 then 14 raises once.
                if (Equals(fontSizeOverride, value))
                {
                    return;
                }
                fontSizeOverride = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FontSizeOverride)));
            }
        }

        private string backgroundColor;
        public string BackgroundColor
        {
            get => backgroundColor;
            set
            {
                if (string.Equals(backgroundColor, value))
                {
                    return;
                }
                backgroundColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(BackgroundColor)));
            }
        }

        private List<ActionChildItem> childItems;
        public List<ActionChildItem> ChildItems
        {
            get => childItems;
            set
            {
                // Compares list references, not contents, so adding to the existing list raises no
                // notification; only assigning a different list instance does.
                if (Equals(childItems, value))
                {
                    return;
                }
                childItems = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ChildItems)));
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // The null-conditional invoke skips raising when nothing has subscribed.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }

    /// <summary>
    /// Unlike ActionItem, changing these properties after binding does not notify the view.
    /// </summary>
    public class ActionChildItem
    {
        public ImageSource Image { get; set; }
        public ICommand Command { get; set; }
    }
}
