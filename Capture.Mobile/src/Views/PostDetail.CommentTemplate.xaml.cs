/*
 * Builds in code the visual tree for a single comment row. The row is a two-column grid: an avatar
 * on the left spans all three rows, and the right column stacks the author name, the comment body
 * and a footer holding a relative date and an Edit link. Every binding path except the edit
 * command resolves against the row's own binding context, so each row shows the values of its
 * comment item. The edit command instead binds through the page's BindingContext.
 */
using Xamarin.Forms;
using Capture.Mobile.Common;
using Capture.Common.ValueConverters;

namespace Capture.Mobile.Views
{
    public partial class PostDetail : CaptureBasePage<PostDetailModel>
    {
        /// <summary>
        /// Each call creates new controls. Grid positions are set through attached properties
        /// before the controls are placed in the grid's Children.
        /// </summary>
        private object LoadDataTemplate()
        {
            var avatar = new Capture.Common.Controls.Avatar
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 35,
            };
            Grid.SetColumn(avatar, 0);
            Grid.SetRow(avatar, 0);
            // Spanning three rows keeps the avatar beside the name, the body and the footer.
            Grid.SetRowSpan(avatar, 3);
            avatar.SetBinding(Capture.Common.Controls.Avatar.InitialsProperty, "Initials");
            avatar.SetBinding(Capture.Common.Controls.Avatar.ProfileAvatarProperty, "ProfileAvatar");
            // The unqualified BackgroundColorProperty is the VisualElement one inherited by the
            // page class.
            avatar.SetBinding(BackgroundColorProperty, "AvatarBackground");

            var nameLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, -5),
            };
            Grid.SetColumn(nameLabel, 1);
            Grid.SetRow(nameLabel, 0);
            // A dynamic resource reapplies the style if the resource named "TinyAndBoldText" is
            // replaced at runtime.
            nameLabel.SetDynamicResource(StyleProperty, "TinyAndBoldText");
            nameLabel.SetBinding(Label.TextProperty, "UserDisplayName");

            var bodyLabel = new Label
            {
                Opacity = 0.8,
            };
            Grid.SetColumn(bodyLabel, 1);
            Grid.SetRow(bodyLabel, 1);
            bodyLabel.SetDynamicResource(StyleProperty, "SmallText");
            bodyLabel.SetBinding(Label.TextProperty, "Body");

            var dateLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(0, 0, 0, -10),
            };
            dateLabel.SetDynamicResource(StyleProperty, "TinyAndLightText");
            // DateCreated passes through RelativeDateConverter before it reaches Text.
            dateLabel.SetBinding(Label.TextProperty, "DateCreated", converter: new RelativeDateConverter());

            var editTap = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };
            // Source is the page rather than the item, so the command comes from the page's view
            // model. The "." parameter below passes the tapped comment item itself.
            editTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = this, Path = "BindingContext.EditCommentCommand" });
            editTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            var editLabel = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, -10),
                TextColor = Color.Blue,
                Text = "Edit",
                GestureRecognizers =
                {
                    editTap
                }
            };
            editLabel.SetDynamicResource(StyleProperty, "TinyText");
            // The Edit link shows only for items whose IsEditable is true.
            editLabel.SetBinding(IsVisibleProperty, "IsEditable");

            var footer = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Children =
                {
                    dateLabel,
                    editLabel
                }
            };
            // The date and Edit labels get no grid position because they sit inside this
            // horizontal stack.
            Grid.SetColumn(footer, 1);
            Grid.SetRow(footer, 2);

            return new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 10),
                Children =
                {
                    new Grid
                    {
                        // On phones the name and footer rows are 14 high, and on tablets 18. The
                        // star row gives the body all remaining height. In the columns, "35"
                        // matches the avatar's WidthRequest.
                        RowDefinitions =
                        {
                            new RowDefinition { Height =  new OnIdiom<GridLength>{ Phone = 14 , Tablet = 18 }},
                            new RowDefinition { Height =  (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                            new RowDefinition { Height =  new OnIdiom<GridLength>{ Phone = 14 , Tablet = 18 }},
                        },
                        ColumnDefinitions =
                        {
                            new ColumnDefinition {  Width =  (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("35") },
                            new ColumnDefinition { Width =  (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                        },
                        Children =
                        {
                            avatar,
                            nameLabel,
                            bodyLabel,
                            footer
                        }
                    }
                }
            };
        }
    }
}
