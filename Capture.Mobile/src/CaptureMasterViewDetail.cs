using Capture.Mobile.Extensions;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Capture.Mobile
{
    public partial class CaptureMasterViewDetail : global::Capture.Mobile.Common.CaptureBasePage<TimelineViewModel>
    {
        private ListView LstPosts;

        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private void InitializeComponent ()
        {
            var label = new Label ();
            var label1 = new Label ();
            var progressBar = new ProgressBar ();
            var stackLayout = new StackLayout ();
            var tapGestureRecognizer = new TapGestureRecognizer ();
            var label2 = new Label ();
            var stackLayout1 = new StackLayout ();
            var tapGestureRecognizer1 = new TapGestureRecognizer ();
            var rowDefinition = new RowDefinition ();
            var columnDefinition = new ColumnDefinition ();
            var columnDefinition1 = new ColumnDefinition ();
            var translateExtension = new TranslateExtension ();
            var label3 = new Label ();
            var svgCachedImage = new SvgCachedImage ();
            var grid = new Grid ();
            var stackLayout2 = new StackLayout ();
            var translateExtension1 = new TranslateExtension ();
            var label4 = new Label ();
            var stackLayout3 = new StackLayout ();
            var stackLayout4 = new StackLayout ();
            var dataTemplate = new DataTemplate ();
            // RecycleElement reuses row views as they scroll, so item templates must take all
            // state from their binding context.
            var listView = new ListView (ListViewCachingStrategy.RecycleElement);
            CaptureMasterViewDetail page = this;
            INameScope namescope = new NameScope ();
            NameScope.SetNameScope (page, namescope);
            namescope.RegisterName ("DetailPage", page);
            // The list view gets the page's name scope rather than its own, so names registered
            // here resolve from either element.
            NameScope.SetNameScope (listView, namescope);
            namescope.RegisterName ("LstPosts", listView);

            // The field must be set before the template loader runs, since item templates receive
            // the page as their root.
            this.LstPosts = listView;
            page.SetDynamicResource (VisualElement.BackgroundColorProperty, "LightBackgroundColor");
            page.SetBinding (Page.TitleProperty, new Binding ("PageTitle"));
            listView.SetBinding (ListView.ItemsSourceProperty, new Binding ("ListItems"));
            // Uneven rows let each post size to its own content instead of sharing one fixed
            // height.
            listView.SetValue (ListView.HasUnevenRowsProperty, true);
            listView.SetValue (ListView.IsPullToRefreshEnabledProperty, true);
            listView.SetBinding (ListView.RefreshCommandProperty, new Binding ("RefreshPosts"));
            // OneWay keeps the view model in charge of the spinner; the refresh command is
            // expected to clear IsRefreshing, or the spinner stays visible.
            listView.SetBinding (ListView.IsRefreshingProperty, new Binding ("IsRefreshing", BindingMode.OneWay));
            listView.SetValue (ListView.SeparatorVisibilityProperty, SeparatorVisibility.None);
            listView.SetValue (VisualElement.BackgroundColorProperty, Color.Transparent);

            stackLayout.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsSyncingPosts"));
            // Both banners share this same blue so they read as one status area.
            stackLayout.SetValue (VisualElement.BackgroundColorProperty, new Color (0.003921568859368563, 0.5921568870544434, 1, 1));
            stackLayout.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (10));
            stackLayout.SetValue (View.MarginProperty, new Thickness (0, 5, 0, 0));
            label.SetDynamicResource (VisualElement.StyleProperty, "Title");
            label.SetValue (Label.FontAttributesProperty, FontAttributes.Bold);
            label.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
            label.SetValue (Label.TextProperty, "Searching for changes, please wait ...");
            label.SetValue (Label.TextColorProperty, Color.White);
            stackLayout.Children.Add (label);
            // Visibility is bound to the numeric percentage, so the label shows only when that
            // value converts to true; a percentage of zero hides it.
            label1.SetBinding (VisualElement.IsVisibleProperty, new Binding ("SyncProgressPercent"));
            label1.SetDynamicResource (VisualElement.StyleProperty, "Title");
            label1.SetValue (Label.FontAttributesProperty, FontAttributes.Bold);
            label1.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
            // The format wraps the raw SyncProgress value, so a value of 42 reads "Syncing post
            // data: 42%".
            label1.SetBinding (Label.TextProperty, new Binding ("SyncProgress", stringFormat: "Syncing post data: {0}%"));
            label1.SetValue (Label.TextColorProperty, Color.White);
            stackLayout.Children.Add (label1);
            // ProgressBar expects a fraction from 0 to 1, so SyncProgressPercent must be in that
            // range for the bar to fill properly.
            progressBar.SetBinding (ProgressBar.ProgressProperty, new Binding ("SyncProgressPercent"));
            stackLayout.Children.Add (progressBar);
            stackLayout1.Children.Add (stackLayout);

            stackLayout2.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsPendingPosts"));
            stackLayout2.SetValue (VisualElement.BackgroundColorProperty, new Color (0.003921568859368563, 0.5921568870544434, 1, 1));
            stackLayout2.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (10));
            stackLayout2.SetValue (View.MarginProperty, new Thickness (0, 5, 0, 0));
            // The whole banner is the tap target, not just its text.
            tapGestureRecognizer.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("ShowPendingPostsCommand"));
            stackLayout2.GestureRecognizers.Add (tapGestureRecognizer);
            label2.SetDynamicResource (VisualElement.StyleProperty, "Title");
            label2.SetValue (Label.FontAttributesProperty, FontAttributes.Bold);
            label2.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
            label2.SetBinding (Label.TextProperty, new Binding ("PendingPostsText"));
            label2.SetValue (Label.TextColorProperty, Color.White);
            stackLayout2.Children.Add (label2);
            stackLayout1.Children.Add (stackLayout2);

            stackLayout3.SetDynamicResource (VisualElement.StyleProperty, "EmphasisedCard");
            stackLayout3.SetValue (View.MarginProperty, new Thickness (0, 0, 0, 5));
            tapGestureRecognizer1.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("CreateObservationCommand"));
            stackLayout3.GestureRecognizers.Add (tapGestureRecognizer1);
            rowDefinition.SetValue (RowDefinition.HeightProperty, new GridLength (1, GridUnitType.Star));
            grid.RowDefinitions.Add (rowDefinition);
            columnDefinition.SetValue (ColumnDefinition.WidthProperty, new GridLength (1, GridUnitType.Star));
            grid.ColumnDefinitions.Add (columnDefinition);
            // A fixed 35-unit column holds the camera icon; the star column gives the rest of the
            // width to the caption.
            columnDefinition1.SetValue (ColumnDefinition.WidthProperty, new GridLength (35));
            grid.ColumnDefinitions.Add (columnDefinition1);
            label3.SetDynamicResource (VisualElement.StyleProperty, "Title");
            label3.SetValue (View.MarginProperty, new Thickness (5, 5, 0, 5));
            label3.SetValue (Label.FontAttributesProperty, FontAttributes.Bold);
            label3.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
            label3.SetValue (Grid.RowProperty, 0);
            label3.SetValue (Grid.ColumnProperty, 0);
            translateExtension.Text = "Addanobservation";
            // The translation is resolved once, at build time, with no service provider, so a
            // language change takes effect only when the page is rebuilt.
            label3.Text = (string)translateExtension.ProvideValue (null);
            label3.SetValue (Label.TextColorProperty, Color.White);
            grid.Children.Add (label3);
            svgCachedImage.SetValue (Grid.RowProperty, 0);
            svgCachedImage.SetValue (Grid.ColumnProperty, 1);
            svgCachedImage.SetBinding (CachedImage.SourceProperty, new Binding ("CameraIcon"));
            grid.Children.Add (svgCachedImage);
            stackLayout3.Children.Add (grid);
            stackLayout1.Children.Add (stackLayout3);

            stackLayout4.SetDynamicResource (VisualElement.StyleProperty, "ErrorCard");
            stackLayout4.SetBinding (VisualElement.IsVisibleProperty, new Binding ("AccountOverdue"));
            label4.SetDynamicResource (VisualElement.StyleProperty, "Title");
            label4.SetValue (View.MarginProperty, new Thickness (0, 5, 0, 0));
            label4.SetValue (Label.FontAttributesProperty, FontAttributes.Bold);
            label4.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
            translateExtension1.Text = "AccountOverdue";
            // This label's colour comes only from the "Title" style, unlike the other header
            // labels, which set white explicitly.
            label4.Text = (string)translateExtension1.ProvideValue (null);
            stackLayout4.Children.Add (label4);
            stackLayout1.Children.Add (stackLayout4);

            // The banners sit in the list header, so they scroll away with the posts rather than
            // staying pinned.
            listView.SetValue (ListView.HeaderProperty, stackLayout1);
            var templateLoader = new PostItemTemplate ();
            // The parent chain, from template to list to page, lets markup inside the post
            // template resolve against the page.
            templateLoader.parentValues = new object [] { dataTemplate, listView, page, };
            templateLoader.root = page;
            ((IDataTemplate)dataTemplate).LoadTemplate = templateLoader.LoadDataTemplate;
            listView.SetValue (ListView.ItemTemplateProperty, dataTemplate);
            // The list is the page's only content; everything else lives in its header.
            page.SetValue (ContentPage.ContentProperty, listView);
        }

        /// <summary>
        /// One timeline row: author avatar, summary, date and notes; tapping the card opens the
        /// post, and the action bar of a published post likes it (with the count of likes) or
        /// opens its comments (with their count). The
        /// commands live on the page's model and take the post's Id.
        /// </summary>
        private sealed class PostItemTemplate
        {
            internal object[] parentValues;
            internal CaptureMasterViewDetail root;

            internal object LoadDataTemplate ()
            {
                var card = new global::Capture.Common.Controls.CardView ();
                card.SetValue (View.MarginProperty, new Thickness (0, 0, 0, 5));
                card.Padding = new Thickness (5);
                var openTap = new TapGestureRecognizer ();
                openTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.ViewDetailCommand", source: root));
                openTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("Id"));
                card.GestureRecognizers.Add (openTap);

                var grid = new Grid ();
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (40) });
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) });
                var avatar = new global::Capture.Common.Controls.Avatar { WidthRequest = 35, VerticalOptions = LayoutOptions.Start };
                avatar.SetBinding (global::Capture.Common.Controls.Avatar.InitialsProperty, new Binding ("Initials"));
                avatar.SetBinding (global::Capture.Common.Controls.Avatar.ProfileAvatarProperty, new Binding ("ProfileAvatar"));
                avatar.SetBinding (VisualElement.BackgroundColorProperty, new Binding ("AvatarBackground"));
                grid.Children.Add (avatar, 0, 0);

                var texts = new StackLayout { Spacing = 2 };
                var summary = new Label ();
                summary.SetDynamicResource (VisualElement.StyleProperty, "SmallText");
                summary.SetBinding (Label.FormattedTextProperty, new Binding ("FormattedSummaryText"));
                texts.Children.Add (summary);
                var date = new Label ();
                date.SetDynamicResource (VisualElement.StyleProperty, "TinyAndLightText");
                date.SetBinding (Label.TextProperty, new Binding ("DateRecorded", converter: new global::Capture.Common.ValueConverters.RelativeDateConverter ()));
                texts.Children.Add (date);
                var notes = new Label { LineBreakMode = LineBreakMode.TailTruncation, MaxLines = 3 };
                notes.SetDynamicResource (VisualElement.StyleProperty, "SmallText");
                notes.SetBinding (Label.TextProperty, new Binding ("Notes"));
                texts.Children.Add (notes);
                var diagnostic = new Label ();
                diagnostic.SetDynamicResource (VisualElement.StyleProperty, "TinyText");
                diagnostic.SetBinding (VisualElement.IsVisibleProperty, new Binding ("BindingContext.DiagnosticsEnabled", source: root));
                diagnostic.SetBinding (Label.TextProperty, new Binding ("DiagnosticInfo"));
                texts.Children.Add (diagnostic);

                var actionBar = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 15 };
                actionBar.SetBinding (VisualElement.IsVisibleProperty, new Binding ("DisplayActionBar"));
                var like = new Image { HeightRequest = 20, WidthRequest = 20, AutomationId = "Like" };
                like.SetBinding (Image.SourceProperty, new Binding ("LikeIcon"));
                var likeTap = new TapGestureRecognizer ();
                likeTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.LikeCommand", source: root));
                likeTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("Id"));
                like.GestureRecognizers.Add (likeTap);
                actionBar.Children.Add (like);
                var likeCount = new Label { VerticalOptions = LayoutOptions.Center };
                likeCount.SetDynamicResource (VisualElement.StyleProperty, "TinyText");
                likeCount.SetBinding (Label.TextProperty, new Binding ("UserLikes.Count", stringFormat: "{0} likes"));
                actionBar.Children.Add (likeCount);
                var comments = new StackLayout { Orientation = StackOrientation.Horizontal };
                var commentIcon = new Image { HeightRequest = 20, WidthRequest = 20 };
                commentIcon.SetBinding (Image.SourceProperty, new Binding ("BindingContext.CommentIcon", source: root));
                comments.Children.Add (commentIcon);
                var commentCount = new Label { VerticalOptions = LayoutOptions.Center };
                commentCount.SetDynamicResource (VisualElement.StyleProperty, "TinyText");
                commentCount.SetBinding (Label.TextProperty, new Binding ("CommentCount", stringFormat: "{0} comments"));
                comments.Children.Add (commentCount);
                var commentTap = new TapGestureRecognizer ();
                commentTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.AddCommentsCommand", source: root));
                commentTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("Id"));
                comments.GestureRecognizers.Add (commentTap);
                actionBar.Children.Add (comments);
                texts.Children.Add (actionBar);
                grid.Children.Add (texts, 1, 0);

                card.Content = grid;
                return new ViewCell { View = card };
            }
        }
    }
}
