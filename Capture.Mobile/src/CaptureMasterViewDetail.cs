/*
 * Builds the timeline page's view tree in code and binds it to a TimelineViewModel. The page's
 * content is one recycling ListView whose header stacks four blocks in this order: a sync-progress
 * banner, a pending-posts banner, an "add an observation" card and an account-overdue card. Each
 * block's visibility, text and tap command come from the page's model. Rows are built by
 * PostItemTemplate. Inside a row, item data binds against the post, while commands and page-wide
 * flags bind through the page's own BindingContext.
 */
using Capture.Mobile.Extensions;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Capture.Mobile
{
    public partial class CaptureMasterViewDetail : global::Capture.Mobile.Common.CaptureBasePage<TimelineViewModel>
    {
        /// <summary>
        /// Holds the same ListView that is registered in the name scope as "LstPosts" and set as
        /// the page's Content, so other page code can reach the list directly.
        /// </summary>
        private ListView LstPosts;

        /// <summary>
        /// Creates every element first, then configures each one and nests children into parents
        /// from the bottom up. The list view is assigned as the page's Content only in the final
        /// step.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private void InitializeComponent ()
        {
            var searchingForChangesLabel = new Label ();
            var syncProgressLabel = new Label ();
            var progressBar = new ProgressBar ();
            var syncingPostsLayout = new StackLayout ();
            var showPendingPostsTap = new TapGestureRecognizer ();
            var pendingPostsLabel = new Label ();
            var listHeaderLayout = new StackLayout ();
            var createObservationTap = new TapGestureRecognizer ();
            var rowDefinition = new RowDefinition ();
            var captionColumn = new ColumnDefinition ();
            var cameraIconColumn = new ColumnDefinition ();
            var addObservationTranslation = new TranslateExtension ();
            var addObservationLabel = new Label ();
            var cameraIcon = new SvgCachedImage ();
            var createObservationGrid = new Grid ();
            var pendingPostsLayout = new StackLayout ();
            var accountOverdueTranslation = new TranslateExtension ();
            var accountOverdueLabel = new Label ();
            var createObservationCard = new StackLayout ();
            var accountOverdueCard = new StackLayout ();
            var dataTemplate = new DataTemplate ();
            // RecycleElement reuses row cells as the user scrolls and swaps their BindingContext
            // to another post. Row content must therefore take all per-post data through bindings,
            // never from values set once.
            var listView = new ListView (ListViewCachingStrategy.RecycleElement);
            CaptureMasterViewDetail page = this;
            // The page and the list view share one name scope, so the names "DetailPage" and
            // "LstPosts" resolve from either element.
            INameScope namescope = new NameScope ();
            NameScope.SetNameScope (page, namescope);
            namescope.RegisterName ("DetailPage", page);
            NameScope.SetNameScope (listView, namescope);
            namescope.RegisterName ("LstPosts", listView);

            this.LstPosts = listView;
            // A dynamic resource is looked up by key in the resource dictionaries and follows
            // later changes to that key. A plain SetValue would not follow them.
            page.SetDynamicResource (VisualElement.BackgroundColorProperty, "LightBackgroundColor");
            page.SetBinding (Page.TitleProperty, new Binding ("PageTitle"));
            listView.SetBinding (ListView.ItemsSourceProperty, new Binding ("ListItems"));
            listView.SetValue (ListView.HasUnevenRowsProperty, true);
            listView.SetValue (ListView.IsPullToRefreshEnabledProperty, true);
            listView.SetBinding (ListView.RefreshCommandProperty, new Binding ("RefreshPosts"));
            // With OneWay, a pull gesture does not write the list's refreshing state back to the
            // model. The spinner follows the model's IsRefreshing value, so the model must reset
            // it after RefreshPosts finishes.
            listView.SetBinding (ListView.IsRefreshingProperty, new Binding ("IsRefreshing", BindingMode.OneWay));
            listView.SetValue (ListView.SeparatorVisibilityProperty, SeparatorVisibility.None);
            listView.SetValue (VisualElement.BackgroundColorProperty, Color.Transparent);

            // The first header block is the sync banner, which shows only while IsSyncingPosts is
            // true.
            syncingPostsLayout.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsSyncingPosts"));
            syncingPostsLayout.SetValue (VisualElement.BackgroundColorProperty, new Color (0.003921568859368563, 0.5921568870544434, 1, 1));
            syncingPostsLayout.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (10));
            syncingPostsLayout.SetValue (View.MarginProperty, new Thickness (0, 5, 0, 0));
            searchingForChangesLabel.SetDynamicResource (VisualElement.StyleProperty, "Title");
            searchingForChangesLabel.SetValue (Label.FontAttributesProperty, FontAttributes.Bold);
            searchingForChangesLabel.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
            searchingForChangesLabel.SetValue (Label.TextProperty, "Searching for changes, please wait ...");
            searchingForChangesLabel.SetValue (Label.TextColorProperty, Color.White);
            syncingPostsLayout.Children.Add (searchingForChangesLabel);
            syncProgressLabel.SetBinding (VisualElement.IsVisibleProperty, new Binding ("SyncProgressPercent"));
            syncProgressLabel.SetDynamicResource (VisualElement.StyleProperty, "Title");
            syncProgressLabel.SetValue (Label.FontAttributesProperty, FontAttributes.Bold);
            syncProgressLabel.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
            // The format string wraps the bound value. For example, a SyncProgress of 42 displays
            // "Syncing post data: 42%".
            syncProgressLabel.SetBinding (Label.TextProperty, new Binding ("SyncProgress", stringFormat: "Syncing post data: {0}%"));
            syncProgressLabel.SetValue (Label.TextColorProperty, Color.White);
            syncingPostsLayout.Children.Add (syncProgressLabel);
            // ProgressBar.Progress is a value from 0 to 1, so the bound value is drawn as a
            // fraction of the bar's width. A value of 0.5 fills half of it.
            progressBar.SetBinding (ProgressBar.ProgressProperty, new Binding ("SyncProgressPercent"));
            syncingPostsLayout.Children.Add (progressBar);
            listHeaderLayout.Children.Add (syncingPostsLayout);

            // The pending-posts banner is tappable as a whole. Its recognizer runs
            // ShowPendingPostsCommand with no CommandParameter.
            pendingPostsLayout.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsPendingPosts"));
            pendingPostsLayout.SetValue (VisualElement.BackgroundColorProperty, new Color (0.003921568859368563, 0.5921568870544434, 1, 1));
            pendingPostsLayout.SetValue (Xamarin.Forms.Layout.PaddingProperty, new Thickness (10));
            pendingPostsLayout.SetValue (View.MarginProperty, new Thickness (0, 5, 0, 0));
            showPendingPostsTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("ShowPendingPostsCommand"));
            pendingPostsLayout.GestureRecognizers.Add (showPendingPostsTap);
            pendingPostsLabel.SetDynamicResource (VisualElement.StyleProperty, "Title");
            pendingPostsLabel.SetValue (Label.FontAttributesProperty, FontAttributes.Bold);
            pendingPostsLabel.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
            pendingPostsLabel.SetBinding (Label.TextProperty, new Binding ("PendingPostsText"));
            pendingPostsLabel.SetValue (Label.TextColorProperty, Color.White);
            pendingPostsLayout.Children.Add (pendingPostsLabel);
            listHeaderLayout.Children.Add (pendingPostsLayout);

            // The create-observation card runs CreateObservationCommand when tapped anywhere on
            // the card, not only on its label or icon.
            createObservationCard.SetDynamicResource (VisualElement.StyleProperty, "EmphasisedCard");
            createObservationCard.SetValue (View.MarginProperty, new Thickness (0, 0, 0, 5));
            createObservationTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("CreateObservationCommand"));
            createObservationCard.GestureRecognizers.Add (createObservationTap);
            // The grid has one star row and two columns. The caption takes whatever width remains
            // after the fixed 35-unit icon column.
            rowDefinition.SetValue (RowDefinition.HeightProperty, new GridLength (1, GridUnitType.Star));
            createObservationGrid.RowDefinitions.Add (rowDefinition);
            captionColumn.SetValue (ColumnDefinition.WidthProperty, new GridLength (1, GridUnitType.Star));
            createObservationGrid.ColumnDefinitions.Add (captionColumn);
            cameraIconColumn.SetValue (ColumnDefinition.WidthProperty, new GridLength (35));
            createObservationGrid.ColumnDefinitions.Add (cameraIconColumn);
            addObservationLabel.SetDynamicResource (VisualElement.StyleProperty, "Title");
            addObservationLabel.SetValue (View.MarginProperty, new Thickness (5, 5, 0, 5));
            addObservationLabel.SetValue (Label.FontAttributesProperty, FontAttributes.Bold);
            addObservationLabel.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
            addObservationLabel.SetValue (Grid.RowProperty, 0);
            addObservationLabel.SetValue (Grid.ColumnProperty, 0);
            // The label text is fetched once, by calling ProvideValue with the key
            // "Addanobservation" and assigning the result. Unlike the bound labels, it does not
            // update later unless the page is rebuilt.
            addObservationTranslation.Text = "Addanobservation";
            addObservationLabel.Text = (string)addObservationTranslation.ProvideValue (null);
            addObservationLabel.SetValue (Label.TextColorProperty, Color.White);
            createObservationGrid.Children.Add (addObservationLabel);
            cameraIcon.SetValue (Grid.RowProperty, 0);
            cameraIcon.SetValue (Grid.ColumnProperty, 1);
            // The camera icon image comes from the model's CameraIcon property rather than a fixed
            // file.
            cameraIcon.SetBinding (CachedImage.SourceProperty, new Binding ("CameraIcon"));
            createObservationGrid.Children.Add (cameraIcon);
            createObservationCard.Children.Add (createObservationGrid);
            listHeaderLayout.Children.Add (createObservationCard);

            // The account-overdue card uses the "ErrorCard" style and appears only while
            // AccountOverdue is true. Its text is resolved once from the "AccountOverdue" key, in
            // the same way as the caption above.
            accountOverdueCard.SetDynamicResource (VisualElement.StyleProperty, "ErrorCard");
            accountOverdueCard.SetBinding (VisualElement.IsVisibleProperty, new Binding ("AccountOverdue"));
            accountOverdueLabel.SetDynamicResource (VisualElement.StyleProperty, "Title");
            accountOverdueLabel.SetValue (View.MarginProperty, new Thickness (0, 5, 0, 0));
            accountOverdueLabel.SetValue (Label.FontAttributesProperty, FontAttributes.Bold);
            accountOverdueLabel.SetValue (View.VerticalOptionsProperty, LayoutOptions.Center);
            accountOverdueTranslation.Text = "AccountOverdue";
            accountOverdueLabel.Text = (string)accountOverdueTranslation.ProvideValue (null);
            accountOverdueCard.Children.Add (accountOverdueLabel);
            listHeaderLayout.Children.Add (accountOverdueCard);

            // Header content scrolls with the list rather than staying pinned above it.
            listView.SetValue (ListView.HeaderProperty, listHeaderLayout);
            // The data template does not hold a view. Instead, the list calls LoadDataTemplate
            // whenever it needs a new cell, and with recycling that happens only when no existing
            // cell can be reused. The loader keeps the page as root so rows can reach the page's
            // model.
            var templateLoader = new PostItemTemplate ();
            templateLoader.parentValues = new object [] { dataTemplate, listView, page, };
            templateLoader.root = page;
            ((IDataTemplate)dataTemplate).LoadTemplate = templateLoader.LoadDataTemplate;
            listView.SetValue (ListView.ItemTemplateProperty, dataTemplate);
            // The list view replaces any previous Content, so the page shows only the list and its
            // header.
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
            /// <summary>
            /// Row bindings use root as their source with paths starting "BindingContext.". A row's
            /// own BindingContext is a post, so this is how rows reach commands and flags on the
            /// page's model.
            /// </summary>
            internal CaptureMasterViewDetail root;

            /// <summary>
            /// Builds one cell per call: a card holding a two-column grid, with the avatar on the
            /// left and a text stack on the right. The result is wrapped in a ViewCell because
            /// ListView rows must be Cells.
            /// </summary>
            internal object LoadDataTemplate ()
            {
                var card = new global::Capture.Common.Controls.CardView ();
                card.SetValue (View.MarginProperty, new Thickness (0, 0, 0, 5));
                card.Padding = new Thickness (5);
                var openTap = new TapGestureRecognizer ();
                // The command binds through root to the page's model, while the parameter "Id"
                // binds to the row's post. Tapping therefore passes the tapped post's Id to
                // ViewDetailCommand.
                openTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.ViewDetailCommand", source: root));
                openTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("Id"));
                card.GestureRecognizers.Add (openTap);

                var grid = new Grid ();
                // The fixed 40-unit first column leaves 5 units beside the 35-unit-wide avatar.
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (40) });
                grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (1, GridUnitType.Star) });
                var avatar = new global::Capture.Common.Controls.Avatar { WidthRequest = 35, VerticalOptions = LayoutOptions.Start };
                avatar.SetBinding (global::Capture.Common.Controls.Avatar.InitialsProperty, new Binding ("Initials"));
                avatar.SetBinding (global::Capture.Common.Controls.Avatar.ProfileAvatarProperty, new Binding ("ProfileAvatar"));
                avatar.SetBinding (VisualElement.BackgroundColorProperty, new Binding ("AvatarBackground"));
                // The arguments are column 0 and row 0. Only one row exists, so the avatar and the
                // text stack sit side by side.
                grid.Children.Add (avatar, 0, 0);

                var texts = new StackLayout { Spacing = 2 };
                var summary = new Label ();
                summary.SetDynamicResource (VisualElement.StyleProperty, "SmallText");
                summary.SetBinding (Label.FormattedTextProperty, new Binding ("FormattedSummaryText"));
                texts.Children.Add (summary);
                var date = new Label ();
                date.SetDynamicResource (VisualElement.StyleProperty, "TinyAndLightText");
                // RelativeDateConverter turns DateRecorded into the date label's text.
                date.SetBinding (Label.TextProperty, new Binding ("DateRecorded", converter: new global::Capture.Common.ValueConverters.RelativeDateConverter ()));
                texts.Children.Add (date);
                // Notes longer than three lines are cut at the end.
                var notes = new Label { LineBreakMode = LineBreakMode.TailTruncation, MaxLines = 3 };
                notes.SetDynamicResource (VisualElement.StyleProperty, "SmallText");
                notes.SetBinding (Label.TextProperty, new Binding ("Notes"));
                texts.Children.Add (notes);
                var diagnostic = new Label ();
                diagnostic.SetDynamicResource (VisualElement.StyleProperty, "TinyText");
                // Visibility comes from DiagnosticsEnabled on the page's model, so one page-level
                // flag shows or hides DiagnosticInfo on every row at once.
                diagnostic.SetBinding (VisualElement.IsVisibleProperty, new Binding ("BindingContext.DiagnosticsEnabled", source: root));
                diagnostic.SetBinding (Label.TextProperty, new Binding ("DiagnosticInfo"));
                texts.Children.Add (diagnostic);

                var actionBar = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 15 };
                // The whole action bar, with its like and comment controls, is hidden when the
                // post's DisplayActionBar is false.
                actionBar.SetBinding (VisualElement.IsVisibleProperty, new Binding ("DisplayActionBar"));
                var like = new Image { HeightRequest = 20, WidthRequest = 20, AutomationId = "Like" };
                like.SetBinding (Image.SourceProperty, new Binding ("LikeIcon"));
                var likeTap = new TapGestureRecognizer ();
                // The like tap passes the post's Id to LikeCommand on the page's model. The like
                // icon itself comes from the post's LikeIcon, so it can differ from row to row.
                likeTap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext.LikeCommand", source: root));
                likeTap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("Id"));
                like.GestureRecognizers.Add (likeTap);
                actionBar.Children.Add (like);
                var likeCount = new Label { VerticalOptions = LayoutOptions.Center };
                likeCount.SetDynamicResource (VisualElement.StyleProperty, "TinyText");
                // The path reads Count from the post's UserLikes collection. Three entries display
                // as "3 likes".
                likeCount.SetBinding (Label.TextProperty, new Binding ("UserLikes.Count", stringFormat: "{0} likes"));
                actionBar.Children.Add (likeCount);
                var comments = new StackLayout { Orientation = StackOrientation.Horizontal };
                var commentIcon = new Image { HeightRequest = 20, WidthRequest = 20 };
                // Unlike LikeIcon, the comment icon binds to the page's model, so every row shows
                // the same image.
                commentIcon.SetBinding (Image.SourceProperty, new Binding ("BindingContext.CommentIcon", source: root));
                comments.Children.Add (commentIcon);
                var commentCount = new Label { VerticalOptions = LayoutOptions.Center };
                commentCount.SetDynamicResource (VisualElement.StyleProperty, "TinyText");
                commentCount.SetBinding (Label.TextProperty, new Binding ("CommentCount", stringFormat: "{0} comments"));
                comments.Children.Add (commentCount);
                // The recognizer is attached to the comments stack, so tapping either the icon or
                // the count runs AddCommentsCommand with the post's Id.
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
