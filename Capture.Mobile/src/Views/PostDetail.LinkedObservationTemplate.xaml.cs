/*
 * Builds the visual tree for one linked observation on the post detail page: a card holding a
 * header grid (avatar beside summary and date labels) and a notes label beneath it.
 * LoadDataTemplate creates each element and binds most properties to the item's own binding
 * context, such as Initials, Notes, DateCreated and Id. The tap command is the exception: it binds
 * to the BindingContext of an element found by name through FindReference. FindReference searches
 * the name scopes of the objects in parentValues, so parentValues must be filled before
 * LoadDataTemplate runs for that lookup to find anything.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Capture.Mobile.Views
{
    public partial class PostDetail : Capture.Mobile.Common.CaptureBasePage<PostDetailModel>
    {
        private sealed partial class LinkedObservationTemplate
        {
            /// <summary>
            /// Objects whose name scopes FindReference searches, in array order; while null, every
            /// lookup returns null.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call builds and returns a new CardView tree, so no elements are shared between
            /// items.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var _Frame = new global::Capture.Common.Controls.CardView();
                // Padding 5, no shadow, a 4-unit bottom margin to space stacked cards, and square
                // corners; the radius is passed as the float 0f to match the property's type.
                _Frame.SetValue (global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness (5));
                _Frame.SetValue (global::Xamarin.Forms.Frame.HasShadowProperty, false);
                _Frame.SetValue (global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness (0, 0, 0, 4));
                _Frame.SetValue (global::Xamarin.Forms.Frame.CornerRadiusProperty, 0f);

                var _TapGestureRecognizer = new global::Xamarin.Forms.TapGestureRecognizer();
                // The command path starts from the element named "PostDetailPage" rather than from
                // the item, so taps reach that element's view model; the parameter bound on the
                // next line is the item's Id, so the command receives the tapped observation's Id.
                _TapGestureRecognizer.SetBinding (global::Xamarin.Forms.TapGestureRecognizer.CommandProperty, new global::Xamarin.Forms.Binding ("BindingContext.ViewLinkedObservationCommand", source: FindReference ("PostDetailPage")));
                _TapGestureRecognizer.SetBinding (global::Xamarin.Forms.TapGestureRecognizer.CommandParameterProperty, new global::Xamarin.Forms.Binding ("Id"));
                _Frame.GestureRecognizers.Add (_TapGestureRecognizer);

                var _BorderLayout = new global::Xamarin.Forms.StackLayout();
                // This layout's padding of 1 around the white content layout shows its background
                // as a thin border; as a dynamic resource, the color follows changes to
                // "LightBackgroundColor".
                _BorderLayout.SetDynamicResource (global::Xamarin.Forms.VisualElement.BackgroundColorProperty, "LightBackgroundColor");
                _BorderLayout.SetValue (global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness (1));

                var _ContentLayout = new global::Xamarin.Forms.StackLayout();
                _ContentLayout.SetValue (global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness (5));
                _ContentLayout.SetValue (global::Xamarin.Forms.VisualElement.BackgroundColorProperty, global::Xamarin.Forms.Color.White);

                var _HeaderGrid = new global::Xamarin.Forms.Grid();
                var _RowDefinition = new global::Xamarin.Forms.RowDefinition();
                // The header has a single 45-unit row and two columns: a fixed 35-unit column for
                // the avatar and a star column that takes the remaining width.
                _RowDefinition.SetValue (global::Xamarin.Forms.RowDefinition.HeightProperty, new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("45"));
                _HeaderGrid.RowDefinitions.Add (_RowDefinition);
                var _AvatarColumn = new global::Xamarin.Forms.ColumnDefinition();
                _AvatarColumn.SetValue (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("35"));
                _HeaderGrid.ColumnDefinitions.Add (_AvatarColumn);
                var _SummaryColumn = new global::Xamarin.Forms.ColumnDefinition();
                _SummaryColumn.SetValue (global::Xamarin.Forms.ColumnDefinition.WidthProperty, new global::Xamarin.Forms.GridLengthTypeConverter ().ConvertFromInvariantString ("*"));
                _HeaderGrid.ColumnDefinitions.Add (_SummaryColumn);

                var _AvatarLayout = new global::Xamarin.Forms.StackLayout();
                _AvatarLayout.SetValue (global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);

                var _Avatar = new global::Capture.Common.Controls.Avatar();
                _Avatar.SetValue (global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                _Avatar.SetValue (global::Xamarin.Forms.View.VerticalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                _Avatar.SetBinding (global::Xamarin.Forms.VisualElement.BackgroundColorProperty, new global::Xamarin.Forms.Binding ("AvatarBackground"));
                _Avatar.SetBinding (global::Capture.Common.Controls.Avatar.InitialsProperty, new global::Xamarin.Forms.Binding ("Initials"));
                _Avatar.SetBinding (global::Capture.Common.Controls.Avatar.ProfileAvatarProperty, new global::Xamarin.Forms.Binding ("ProfileAvatar"));
                // Phone and tablet are both set to 35, so on either idiom the avatar's width
                // request equals the avatar column's 35-unit width.
                var _OnIdiom = new global::Xamarin.Forms.OnIdiom<global::System.Double> ();
                _OnIdiom.Phone = 35;
                _OnIdiom.Tablet = 35;
                _Avatar.SetValue (global::Xamarin.Forms.VisualElement.WidthRequestProperty, (global::System.Double)(_OnIdiom));
                _AvatarLayout.Children.Add (_Avatar);
                // No Grid.Row or Grid.Column is set here, so the avatar layout takes the default
                // cell at row 0, column 0.
                _HeaderGrid.Children.Add (_AvatarLayout);

                var _SummaryLayout = new global::Xamarin.Forms.StackLayout();
                // Places the summary and date labels in the star column next to the avatar.
                _SummaryLayout.SetValue (global::Xamarin.Forms.Grid.ColumnProperty, 1);
                _SummaryLayout.SetValue (global::Xamarin.Forms.Grid.RowProperty, 0);

                var _SummaryLabel = new global::Xamarin.Forms.Label();
                _SummaryLabel.SetValue (global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness (0, 4, 0, 0));
                _SummaryLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "TinyText");
                _SummaryLabel.SetBinding (global::Xamarin.Forms.Label.FormattedTextProperty, new global::Xamarin.Forms.Binding ("FormattedSummaryText"));
                _SummaryLayout.Children.Add (_SummaryLabel);

                var _DateLabel = new global::Xamarin.Forms.Label();
                // This -4 top margin, paired with the summary label's +4 top margin, pulls the
                // date up under the summary line.
                _DateLabel.SetValue (global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness (0, -4, 0, 0));
                _DateLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "TinyText");
                // DateCreated is shown through RelativeDateConverter as a relative age rather than a
                // raw date.
                _DateLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding ("DateCreated", converter: new global::Capture.Common.ValueConverters.RelativeDateConverter ()));
                _SummaryLayout.Children.Add (_DateLabel);
                _HeaderGrid.Children.Add (_SummaryLayout);
                _ContentLayout.Children.Add (_HeaderGrid);

                var _NotesLayout = new global::Xamarin.Forms.StackLayout();
                // Indents the notes 15 units from the left edge of the content layout.
                _NotesLayout.SetValue (global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness (15, 0, 0, 0));
                var _NotesLabel = new global::Xamarin.Forms.Label();
                _NotesLabel.SetBinding (global::Xamarin.Forms.Label.TextProperty, new global::Xamarin.Forms.Binding ("Notes"));
                _NotesLabel.SetValue (global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Black);
                _NotesLabel.SetDynamicResource (global::Xamarin.Forms.VisualElement.StyleProperty, "SmallText");
                // Long notes are cut off at the end of the line rather than making the card
                // taller.
                _NotesLabel.SetValue (global::Xamarin.Forms.Label.LineBreakModeProperty, global::Xamarin.Forms.LineBreakMode.TailTruncation);
                _NotesLayout.Children.Add (_NotesLabel);
                _ContentLayout.Children.Add (_NotesLayout);
                _BorderLayout.Children.Add (_ContentLayout);
                // The border layout becomes the card's content, and the card is the root that the
                // method returns.
                _Frame.SetValue (global::Xamarin.Forms.ContentView.ContentProperty, _BorderLayout);
                return _Frame;
            }

            /// <summary>
            /// For each entry in parentValues, returns the first match that the entry's name scope
            /// holds for name. Entries that are not BindableObjects are skipped. For example, with
            /// parentValues = ["x", page], the string is skipped and only the page's scope is
            /// searched. Returns null if no entry matches.
            /// </summary>
            object FindReference(string name)
            {
                if (parentValues == null)
                    return null;
                foreach (var value in parentValues)
                {
                    var bindable = value as global::Xamarin.Forms.BindableObject;
                    if (bindable == null)
                        continue;
                    var scope = global::Xamarin.Forms.Internals.NameScope.GetNameScope (bindable);
                    // A bindable with no name scope makes scope null, and the loop moves on to the
                    // next entry.
                    var found = scope?.FindByName (name);
                    if (found != null)
                        return found;
                }
                return null;
            }
        }
    }
}
