/*
 * Builds a list cell in code: an avatar, a name label and a switch placed in one 40-high row, each
 * bound by path to the cell's binding context. The caller chooses the avatar, name and switch
 * paths. Initials always come from an AvatarInitials property on that context.
 */
using Xamarin.Forms;

namespace Capture.Common.Controls
{
    public class WrappedSelectionTemplate: ViewCell
    {
        public WrappedSelectionTemplate(string avatarPath, string fullNamePath, string checkBoxSelectedPath, string avatarBackgroundColor = "#009BFF")
        {
            var avatar = new Avatar();

            avatar.SetBinding(Avatar.ProfileAvatarProperty, new Binding(avatarPath));
            avatar.SetBinding(Avatar.InitialsProperty, new Binding("AvatarInitials"));
            avatar.WidthRequest = 40;
            avatar.HeightRequest = 40;
            avatar.BackgroundColor = Color.FromHex(avatarBackgroundColor);
            
            var name = new Label();
            name.SetBinding(Label.TextProperty, new Binding(fullNamePath));
            name.BackgroundColor = Color.Transparent;
            name.HeightRequest = 40;
            name.VerticalTextAlignment = TextAlignment.Center;
            name.HorizontalTextAlignment = TextAlignment.Start;
            // Android loads the font by file name plus family after '#'; other platforms use the
            // family name alone.
            name.FontFamily = Device.RuntimePlatform == "Android" ? "Roboto-Light.ttf#Roboto" : "Roboto-Light";


            var checkBox = new Switch
            {
                HorizontalOptions = LayoutOptions.End
            };
            checkBox.SetBinding(Switch.IsToggledProperty, new Binding(checkBoxSelectedPath));
            
            var layout = new RelativeLayout();
            layout.Children.Add(avatar,
                Constraint.Constant(5),
                Constraint.Constant(5),
                Constraint.Constant(40),
                Constraint.Constant(40));
            // Starts 10 units right of the 40-wide avatar at x 5. Example: in a 360-wide row the
            // label spans x 55 to 355 and the switch spans x 305 to 355, so both stop 5 short of
            // the edge, matching the avatar's left inset.
            layout.Children.Add(name,
                Constraint.Constant(55),
                Constraint.Constant(5),
                Constraint.RelativeToParent(p => p.Width - 60),
                Constraint.Constant(40));
            layout.Children.Add(checkBox,
                Constraint.RelativeToParent(p => p.Width - 55),
                Constraint.Constant(5),
                Constraint.Constant(50),
                Constraint.Constant(40));

            View = layout;
        }
    }
}
