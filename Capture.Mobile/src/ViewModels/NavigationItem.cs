/*
 * Tile data for a navigation list: colour string, label, member-count text, icon and a command.
 * None of these properties raise change notifications, so they should be set before binding.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels
{
    public class NavigationItem
    {
        public string BackgroundColour { get; set; }
        public ICommand NavigationCommand { get; set; }
        public string Label { get; set; }
        public string TotalMembers { get; set; }

        public ImageSource Icon { get; set; }
    }
}
