/*
 * Builds part of the create-observation page: the flow that confirms and saves a post, and the row
 * template for action items. SavePostAsync first asks for confirmation when publishing with no
 * members, then for a blank title or blank notes, and only then calls SavePost on the page model.
 * After saving, IsValid decides the outcome: the page is dropped from the cache and the navigation
 * stack, or a validation alert is shown. The template helpers choose sizes by device idiom and
 * platform, and each row binds to BackgroundColor, Command, Image, Label and ChildItems on its
 * item.
 */
using System;
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.Linq;
using Capture.Mobile.Resx;
using System.Threading.Tasks;
using Capture.Mobile.Controls;
using Capture.Mobile.Services;
using FFImageLoading.Forms;
using Xamvvm;

namespace Capture.Mobile.Views
{
    public partial class CreateObservation : CaptureBasePage<CreateObservationPageModel>
    {
        private static bool IsNotificationItem(ToolbarItem x)
        {
            // A null item, icon or file name gives false instead of throwing; otherwise the icon
            // file name must begin with "notification".
            return x?.Icon?.File != null && x.Icon.File.StartsWith("notification");
        }

        private async Task SavePostAsync(bool publish)
        {
            var pageModel = this.GetPageModel();
            bool proceed = true;
            Dictionary<Guid, string> members = pageModel.GetMembers();

            // A null member dictionary counts the same as an empty one, and this prompt appears
            // only when publishing.
            if (publish && (members == null || !members.Any()))
            {
                proceed = await DisplayAlert(AppResources.YesToConfirm, AppResources.AlertuserpublishingpostCnfMsg, AppResources.YesButton, AppResources.NoButton);
            }

            if (proceed)
            {
                // At most one of these two prompts is shown, because a blank or placeholder title
                // skips the notes check. Answering No to any prompt clears proceed, so the method
                // returns before anything is saved.
                if (string.IsNullOrWhiteSpace(pageModel.PostTitle) || pageModel.PostTitle == CreateObservationPageModel.PostTitlePlaceholder)
                {
                    proceed = await DisplayAlert(AppResources.YesToConfirm, AppResources.NoTitle, AppResources.YesButton, AppResources.NoButton);
                }
                else if (string.IsNullOrWhiteSpace(pageModel.Notes) || pageModel.Notes == CreateObservationPageModel.NotesPlaceholder)
                {
                    proceed = await DisplayAlert(AppResources.YesToConfirm, AppResources.NoNotes, AppResources.YesButton, AppResources.NoButton);
                }
            }

            if (!proceed)
                return;

            pageModel?.SavePost(publish);

            // IsValid is read only after SavePost, so validity reflects the state the save left
            // behind.
            if (pageModel.IsValid())
            {
                // On success, this page model type is removed from the page cache and the page is
                // removed from the stack before the model is told it is navigating away.
                this.RemovePageTypeFromCache<CreateObservationPageModel>();
                Navigation.RemovePage(this);
                pageModel.OnNavigateAway();
            }
            else
            {
                await DisplayAlert(AppResources.Validation, AppResources.ValidationPostNotes, AppResources.OkButton);
            }
        }

        private static double OnPlatformValue(double ios, double android)
        {
            // Any platform other than iOS, not only Android, receives the second value.
            return Device.RuntimePlatform == Device.iOS ? ios : android;
        }

        private static double OnIdiomValue(double phoneIos, double phoneAndroid, double tabletIos, double tabletAndroid)
        {
            // Example: OnIdiomValue(35, 40, 45, 40) gives 45 on an iOS tablet and 40 on an Android
            // phone. Any idiom that is not Tablet falls back to the phone values.
            return Device.Idiom == TargetIdiom.Tablet
                ? OnPlatformValue(tabletIos, tabletAndroid)
                : OnPlatformValue(phoneIos, phoneAndroid);
        }

        private static DataTemplate CreateActionItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var row = new StackLayout
                {
                    VerticalOptions = LayoutOptions.End,
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 4),
                    Padding = Device.Idiom == TargetIdiom.Tablet ? new Thickness(10) : new Thickness(5),
                    HeightRequest = OnIdiomValue(35, 40, 45, 40)
                };
                // Each binding path is a property name resolved on the item bound to the cell.
                row.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var rowTap = new TapGestureRecognizer();
                rowTap.SetBinding(TapGestureRecognizer.CommandProperty, "Command");
                row.GestureRecognizers.Add(rowTap);

                var image = new CachedImage
                {
                    Aspect = Aspect.AspectFit,
                    WidthRequest = OnIdiomValue(30, 25, 40, 40)
                };
                image.SetBinding(CachedImage.SourceProperty, "Image");
                row.Children.Add(image);

                var label = new Label
                {
                    Margin = new Thickness(5, 5, 0, 5),
                    VerticalOptions = LayoutOptions.Center,
                    TextColor = Color.White,
                    LineBreakMode = LineBreakMode.WordWrap,
                    MinimumWidthRequest = OnIdiomValue(150, 140, double.PositiveInfinity, double.PositiveInfinity),
                    FontSize = OnIdiomValue(10, 12, 16, 16)
                };
                label.SetDynamicResource(VisualElement.StyleProperty, "HeadingText");
                label.SetBinding(Label.TextProperty, "Label");
                row.Children.Add(label);

                var childItems = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    Orientation = StackOrientation.Horizontal
                };
                // Visibility comes from the ChildItems collection passed through the converter,
                // and the same collection feeds the bindable layout on the next line.
                childItems.SetBinding(VisualElement.IsVisibleProperty, new Binding("ChildItems", converter: new Capture.Common.ValueConverters.NotNullOrEmptyCollectionToBooleanConverter()));
                childItems.SetBinding(Xamarin.Forms.BindableLayout.ItemsSourceProperty, "ChildItems");
                // Each child becomes an image with its own Image and Command bindings, so tapping
                // a child runs that child's command.
                childItems.SetValue(Xamarin.Forms.BindableLayout.ItemTemplateProperty, new DataTemplate(() =>
                {
                    var childImage = new CachedImage
                    {
                        HorizontalOptions = LayoutOptions.End,
                        Margin = new Thickness(0),
                        WidthRequest = OnIdiomValue(30, 25, 40, 40)
                    };
                    childImage.SetBinding(CachedImage.SourceProperty, "Image");

                    var childTap = new TapGestureRecognizer();
                    childTap.SetBinding(TapGestureRecognizer.CommandProperty, "Command");
                    childImage.GestureRecognizers.Add(childTap);

                    return childImage;
                }));
                row.Children.Add(childItems);

                return new ViewCell { View = row };
            });
        }
    }
}
