/*
 * Loads the control's XAML and makes a tap on a member row toggle that row's selection, which the
 * row's handler then turns into SelectedMembers changes.
 */
using AsNum.XFControls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Capture.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberSelection : ContentView
    {
        public MemberSelection()
        {
            InitializeComponent();

            LstMembers.ItemSelected += (sender, e) =>
            {
                // Clearing SelectedItem below raises this event again with null.
                if (e.SelectedItem == null) return;
                var sv = (WrappedSelection<Mobile.Shared.ReadModels.MemberSummary>)e.SelectedItem;
                sv.IsSelected = !sv.IsSelected;
                ((ListView)sender).SelectedItem = null;
            };

            LstMembers.ItemTemplate = new DataTemplate(() => new WrappedSelectionTemplate("Item.Avatar", "Item.FullName", "IsSelected", "#009BFF"));
        }
    }
}
