// Stand-in for AsNum.XFControls (not served here): a check box and a radio group drawn from Xamarin.Forms views
// (an image for the state, a label for the text). A tap on them is the user's choice. Only the members the app uses.
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace AsNum.XFControls
{
    public class CheckBox : ContentView
    {
        public static readonly BindableProperty CheckedProperty =
            BindableProperty.Create(nameof(Checked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((CheckBox)b).Update());

        public static readonly BindableProperty CheckChangedCmdProperty =
            BindableProperty.Create(nameof(CheckChangedCmd), typeof(ICommand), typeof(CheckBox));

        public static readonly BindableProperty ShowLabelProperty =
            BindableProperty.Create(nameof(ShowLabel), typeof(bool), typeof(CheckBox), true, propertyChanged: (b, o, n) => ((CheckBox)b).Update());

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox), propertyChanged: (b, o, n) => ((CheckBox)b).Update());

        public static readonly BindableProperty OnImgProperty =
            BindableProperty.Create(nameof(OnImg), typeof(ImageSource), typeof(CheckBox), propertyChanged: (b, o, n) => ((CheckBox)b).Update());

        public static readonly BindableProperty OffImgProperty =
            BindableProperty.Create(nameof(OffImg), typeof(ImageSource), typeof(CheckBox), propertyChanged: (b, o, n) => ((CheckBox)b).Update());

        public bool Checked { get { return (bool)GetValue(CheckedProperty); } set { SetValue(CheckedProperty, value); } }
        public ICommand CheckChangedCmd { get { return (ICommand)GetValue(CheckChangedCmdProperty); } set { SetValue(CheckChangedCmdProperty, value); } }
        public bool ShowLabel { get { return (bool)GetValue(ShowLabelProperty); } set { SetValue(ShowLabelProperty, value); } }
        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
        public ImageSource OnImg { get { return (ImageSource)GetValue(OnImgProperty); } set { SetValue(OnImgProperty, value); } }
        public ImageSource OffImg { get { return (ImageSource)GetValue(OffImgProperty); } set { SetValue(OffImgProperty, value); } }

        readonly Image _image = new Image { WidthRequest = 20, HeightRequest = 20 };
        readonly Label _label = new Label { VerticalTextAlignment = TextAlignment.Center };

        public CheckBox()
        {
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _image, _label } };
            // A tap toggles the state and then runs CheckChangedCmd; a change made by a binding runs no command.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(Toggle) });
            Update();
        }

        void Toggle()
        {
            if (!IsEnabled)
                return;

            Checked = !Checked;
            CheckChangedCmd?.Execute(Checked);
        }

        void Update()
        {
            _image.Source = Checked ? OnImg : OffImg;
            _label.Text = Text;
            _label.IsVisible = ShowLabel;
        }
    }

    public class RadioGroup : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadioGroup), propertyChanged: (b, o, n) => ((RadioGroup)b).Build());

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadioGroup), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadioGroup)b).Build());

        public static readonly BindableProperty DisplayPathProperty =
            BindableProperty.Create(nameof(DisplayPath), typeof(string), typeof(RadioGroup), propertyChanged: (b, o, n) => ((RadioGroup)b).Build());

        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(StackOrientation), typeof(RadioGroup), StackOrientation.Vertical, propertyChanged: (b, o, n) => ((RadioGroup)b).Build());

        public static readonly BindableProperty OnImgProperty =
            BindableProperty.Create(nameof(OnImg), typeof(ImageSource), typeof(RadioGroup), propertyChanged: (b, o, n) => ((RadioGroup)b).Build());

        public static readonly BindableProperty OffImgProperty =
            BindableProperty.Create(nameof(OffImg), typeof(ImageSource), typeof(RadioGroup), propertyChanged: (b, o, n) => ((RadioGroup)b).Build());

        public IEnumerable ItemsSource { get { return (IEnumerable)GetValue(ItemsSourceProperty); } set { SetValue(ItemsSourceProperty, value); } }
        public object SelectedItem { get { return GetValue(SelectedItemProperty); } set { SetValue(SelectedItemProperty, value); } }
        public string DisplayPath { get { return (string)GetValue(DisplayPathProperty); } set { SetValue(DisplayPathProperty, value); } }
        public StackOrientation Orientation { get { return (StackOrientation)GetValue(OrientationProperty); } set { SetValue(OrientationProperty, value); } }
        public ImageSource OnImg { get { return (ImageSource)GetValue(OnImgProperty); } set { SetValue(OnImgProperty, value); } }
        public ImageSource OffImg { get { return (ImageSource)GetValue(OffImgProperty); } set { SetValue(OffImgProperty, value); } }

        // One row an item: its state image and its text (the item's DisplayPath property, or the item itself).
        // Tapping a row selects its item.
        void Build()
        {
            var layout = new StackLayout { Orientation = Orientation };
            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    var label = new Label { BindingContext = item, VerticalTextAlignment = TextAlignment.Center };
                    label.SetBinding(Label.TextProperty, string.IsNullOrEmpty(DisplayPath) ? "." : DisplayPath);
                    var row = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Children = { new Image { Source = Equals(item, SelectedItem) ? OnImg : OffImg, WidthRequest = 20, HeightRequest = 20 }, label }
                    };
                    row.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { if (IsEnabled) SelectedItem = item; }) });
                    layout.Children.Add(row);
                }
            }
            Content = layout;
        }
    }
}
