/*
 * Builds in code the view tree for a post header: a tinted strip with three lines of text on the
 * left and two narrow vertical tabs on the right. LoadDataTemplate creates every element afresh on
 * each call and returns the outer StackLayout, so calls share no elements. All text and the strip
 * colour come from bindings, mostly under Target plus Level.Name, so the view shows data only once
 * a binding context with those members is set. OnIdiom values switch sizes between phone and
 * tablet.
 */
using Capture.Mobile.Common;
using Xamarin.Forms;

namespace Capture.Mobile.Views
{
    public partial class PostDetail : CaptureBasePage<PostDetailModel>
    {
        private sealed partial class PostHeaderTemplate
        {
            /// <summary>
            /// Returns a new, unconnected tree on every call, typed as object, with its outer
            /// StackLayout as the root.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var headingLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.White,
                    LineBreakMode = LineBreakMode.TailTruncation
                };
                // The style is looked up by key at runtime and follows later changes to that
                // resource; values set directly above, such as bold and white, take precedence
                // over the style's setters.
                headingLabel.SetDynamicResource(VisualElement.StyleProperty, "XSmallText");
                headingLabel.SetBinding(Label.TextProperty, "Target.Heading");

                var categoryLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.White,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new OnIdiom<Thickness> { Phone = new Thickness(0, -5, 0, 0), Tablet = new Thickness(0, -3, 0, 0) }
                };
                categoryLabel.SetDynamicResource(VisualElement.StyleProperty, "XSmallText");
                categoryLabel.SetBinding(Label.TextProperty, "Target.Category");

                var subcategoryLabel = new Label
                {
                    TextColor = Color.White,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    Margin = new OnIdiom<Thickness> { Phone = new Thickness(0, -5, 0, 0), Tablet = new Thickness(0, -3, 0, 0) }
                };
                subcategoryLabel.SetDynamicResource(VisualElement.StyleProperty, "XSmallText");
                subcategoryLabel.SetBinding(Label.TextProperty, "Target.Subcategory");

                var textStack = new StackLayout
                {
                    Padding = new OnIdiom<Thickness> { Tablet = new Thickness(3) },
                    Children = { headingLabel, categoryLabel, subcategoryLabel }
                };
                // Column 0 is the star column, so the text gets whatever width the two fixed tab
                // columns leave.
                Grid.SetColumn(textStack, 0);
                Grid.SetRow(textStack, 0);

                var tagLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Rotation = -90,
                    TextColor = Color.White,
                    Margin = new OnIdiom<Thickness> { Phone = new Thickness(-40, 20, 0, -44), Tablet = new Thickness(-80, 30, 0, -44) }
                };
                Grid.SetColumn(tagLabel, 1);
                Grid.SetRow(tagLabel, 0);
                tagLabel.SetBinding(Label.TextProperty, "Target.Tag");
                tagLabel.SetDynamicResource(VisualElement.StyleProperty, "XXSmallText");

                var tagStack = new StackLayout
                {
                    BackgroundColor = Color.Gray,
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new OnIdiom<Thickness> { Phone = new Thickness(25, 0, 0, 0), Tablet = new Thickness(49, 0, 0, 0) },
                    Children = { tagLabel }
                };
                Grid.SetColumn(tagStack, 1);
                Grid.SetRow(tagStack, 0);

                var levelLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.NoWrap,
                    Rotation = -90,
                    TextColor = Color.White,
                    Margin = new OnIdiom<Thickness> { Phone = new Thickness(-40, 20, 0, -44), Tablet = new Thickness(-80, 30, 0, -44) }
                };
                Grid.SetColumn(levelLabel, 2);
                Grid.SetRow(levelLabel, 0);
                // Unlike the other bindings, this path is not under Target; it reads Name from a
                // Level member of the binding context.
                levelLabel.SetBinding(Label.TextProperty, "Level.Name");
                levelLabel.SetDynamicResource(VisualElement.StyleProperty, "XXSmallText");

                var levelStack = new StackLayout
                {
                    BackgroundColor = Color.FromRgb(77, 77, 77),
                    Margin = new Thickness(0, 0, -4, 0),
                    Padding = new OnIdiom<Thickness> { Phone = new Thickness(25, 0, 0, 0), Tablet = new Thickness(49, 0, 0, 0) },
                    Children = { levelLabel }
                };
                Grid.SetColumn(levelStack, 2);
                Grid.SetRow(levelStack, 0);

                var headerGrid = new Grid
                {
                    ColumnSpacing = 0,
                    Margin = new Thickness(0),
                    RowDefinitions =
                    {
                        new RowDefinition
                        {
                            // The converter parses "45" and "80" as absolute heights, so the
                            // header is 45 units tall on phone and 80 on tablet.
                            Height = new OnIdiom<GridLength>
                            {
                                Phone = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("45"),
                                Tablet = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("80")
                            }
                        }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") },
                        new ColumnDefinition
                        {
                            Width = new OnIdiom<GridLength>
                            {
                                Phone = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("10"),
                                Tablet = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("20")
                            }
                        },
                        new ColumnDefinition
                        {
                            Width = new OnIdiom<GridLength>
                            {
                                Phone = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("6"),
                                Tablet = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("16")
                            }
                        }
                    }
                };
                // Each child's column was set earlier; without that, all three would fall into
                // column 0 and overlap.
                headerGrid.Children.Add(textStack);
                headerGrid.Children.Add(tagStack);
                headerGrid.Children.Add(levelStack);

                var root = new StackLayout
                {
                    Padding = new Thickness(3, 0, 3, 0),
                    Margin = new Thickness(0, 0, 0, 4)
                };
                // These attached values matter only if the returned view is placed inside a Grid.
                Grid.SetColumn(root, 0);
                Grid.SetRow(root, 0);
                // The whole header is tinted by Target.Colour, and the white text is drawn over
                // it.
                root.SetBinding(VisualElement.BackgroundColorProperty, "Target.Colour");
                root.Children.Add(headerGrid);

                return root;
            }
        }
    }
}
