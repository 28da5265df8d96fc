using System.Collections.ObjectModel;
using System.Windows.Input;
using Xamarin.Forms;

namespace Capture.Common.Controls
{
    /// <summary>
    /// Picker over a list of strings. Text is the selected option, and the placeholder shows while
    /// nothing is picked. Each change of SelectedIndex to an option sets Text and then runs
    /// PickerIndexChanged with that text; a Text that names an option selects it.
    /// </summary>
    public class CustomPicker : Picker
    {
        public static readonly BindableProperty SelectOptionsProperty =
            BindableProperty.Create("SelectOptions", typeof(ObservableCollection<string>), typeof(CustomPicker), null,
                propertyChanged: (b, o, n) => ((CustomPicker)b).OnSelectOptionsChanged());

        public static readonly BindableProperty PickerIndexChangedProperty =
            BindableProperty.Create("PickerIndexChanged", typeof(ICommand), typeof(CustomPicker));

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create("Text", typeof(string), typeof(CustomPicker), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CustomPicker)b).SelectText());

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create("Placeholder", typeof(string), typeof(CustomPicker), null,
                propertyChanged: (b, o, n) => ((CustomPicker)b).Title = (string)n);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create("BorderColor", typeof(Color), typeof(CustomPicker), Color.Default);

        public ObservableCollection<string> SelectOptions
        {
            get { return (ObservableCollection<string>)GetValue(SelectOptionsProperty); }
            set { SetValue(SelectOptionsProperty, value); }
        }

        public ICommand PickerIndexChanged
        {
            get { return (ICommand)GetValue(PickerIndexChangedProperty); }
            set { SetValue(PickerIndexChangedProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public CustomPicker()
        {
            SelectedIndexChanged += (sender, e) =>
            {
                // A negative index or one past the options leaves Text unchanged and does not run
                // PickerIndexChanged.
                if (SelectedIndex < 0 || SelectOptions == null || SelectedIndex >= SelectOptions.Count)
                    return;

                // Setting Text calls SelectText, which finds this same index and leaves
                // SelectedIndex alone, so this handler is not re-entered.
                Text = SelectOptions[SelectedIndex];
                PickerIndexChanged?.Execute(Text);
            };
        }

        void OnSelectOptionsChanged()
        {
            // The options are applied before SelectText so that a Text set before the options
            // arrived is selected once they do.
            ItemsSource = SelectOptions;
            SelectText();
        }

        void SelectText()
        {
            var index = SelectOptions?.IndexOf(Text) ?? -1;
            // A Text that is null or not among the options leaves the current selection as it is
            // rather than clearing it. With duplicate options, the first match wins.
            if (index >= 0 && index != SelectedIndex)
                SelectedIndex = index;
        }
    }
}
