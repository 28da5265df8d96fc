namespace Capture.Mobile.Views{
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Internals;
    using Xamarin.Forms.Xaml;
    
    
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("C:\\Work\\GitHub\\Capture\\MobileApp\\PractitionerApp\\Capture.Mobile\\Capture.Mobile\\V" +
        "iews\\PostDetail.xaml")]
    public partial class PostDetail : Capture.Mobile.Common.CaptureBasePage<PostDetailModel> {
        
        /// <summary>
        /// Builds the page in code. Resource keys must exist before the selector reads them.
        /// </summary>
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "0.0.0.0")]
        private void InitializeComponent() {
            NameScope nameScope = new NameScope();
            NameScope.SetNameScope(this, nameScope);
            ((INameScope)nameScope).RegisterName("PostDetailPage", this);

            // Page resources
            ResourceDictionary resources = new ResourceDictionary();
            this.Resources = resources;

            DataTemplate imageTemplate = CreateImageTemplate();
            resources.Add("ImageTemplate", imageTemplate);

            DataTemplate videoTemplate = CreateVideoTemplate();
            resources.Add("VideoTemplate", videoTemplate);

            DataTemplate commentTemplate = new DataTemplate(LoadDataTemplate);
            resources.Add("CommentTemplate", commentTemplate);

            global::Capture.Mobile.Views.ImageTemplateSelector imageTemplateSelector = new global::Capture.Mobile.Views.ImageTemplateSelector();
            imageTemplateSelector.ImageTemplate = (DataTemplate)resources["ImageTemplate"];
            imageTemplateSelector.VideoTemplate = (DataTemplate)resources["VideoTemplate"];
            resources.Add("imageTemplateSelector", imageTemplateSelector);

            // Page
            this.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightBackgroundColor");
            this.SetValue(Page.TitleProperty, " ");
            OnIdiom<Thickness> pagePadding = new OnIdiom<Thickness>();
            pagePadding.Phone = new Thickness(5D);
            pagePadding.Tablet = new Thickness(15D);
            this.SetValue(Page.PaddingProperty, (Thickness)pagePadding);

            ScrollView scrollView = new ScrollView();
            scrollView.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(5D));

            global::Capture.Common.Controls.StackList mainList = new global::Capture.Common.Controls.StackList();
            mainList.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(15D));
            mainList.SetValue(VisualElement.BackgroundColorProperty, Color.White);
            mainList.SetValue(View.VerticalOptionsProperty, LayoutOptions.FillAndExpand);

            // Loading indicator
            StackLayout loadingStack = new StackLayout();
            loadingStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("Loading"));

            Label loadingLabel = new Label();
            loadingLabel.SetDynamicResource(VisualElement.StyleProperty, "Standard");
            loadingLabel.Text = (string)((IMarkupExtension)new global::Capture.Mobile.Extensions.TranslateExtension { Text = "Pleasewait" }).ProvideValue(null);
            loadingLabel.SetValue(View.MarginProperty, new Thickness(0D, 0D, 0D, 10D));
            loadingStack.Children.Add(loadingLabel);

            ActivityIndicator loadingIndicator = new ActivityIndicator();
            loadingIndicator.SetDynamicResource(ActivityIndicator.ColorProperty, "Primary");
            loadingIndicator.SetValue(View.MarginProperty, new Thickness(0D, 15D, 0D, 5D));
            loadingIndicator.SetValue(VisualElement.WidthRequestProperty, 100D);
            loadingIndicator.SetValue(ActivityIndicator.IsRunningProperty, true);
            loadingStack.Children.Add(loadingIndicator);
            mainList.Children.Add(loadingStack);

            // Convert to organisation post prompt
            StackLayout convertStack = new StackLayout();
            convertStack.SetValue(StackLayout.OrientationProperty, StackOrientation.Vertical);
            convertStack.SetValue(VisualElement.BackgroundColorProperty, new Color(0.8784313797950745D, 0.8784313797950745D, 0.8784313797950745D, 1D));
            convertStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPostToConvert"));
            convertStack.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(10D));

            StackLayout convertHeaderStack = new StackLayout();
            convertHeaderStack.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);
            Label convertLabel = new Label();
            convertLabel.SetDynamicResource(VisualElement.StyleProperty, "HeadingText");
            convertLabel.SetValue(Label.HorizontalTextAlignmentProperty, TextAlignment.Center);
            convertLabel.Text = (string)((IMarkupExtension)new global::Capture.Mobile.Extensions.TranslateExtension { Text = "VerifyConvertPost" }).ProvideValue(null);
            convertHeaderStack.Children.Add(convertLabel);
            convertStack.Children.Add(convertHeaderStack);

            StackLayout convertButtonsStack = new StackLayout();
            convertButtonsStack.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            convertButtonsStack.SetValue(View.HorizontalOptionsProperty, LayoutOptions.CenterAndExpand);

            Button convertButton = new Button();
            convertButton.SetValue(View.MarginProperty, new Thickness(0D, 0D, 0D, 5D));
            convertButton.Text = (string)((IMarkupExtension)new global::Capture.Mobile.Extensions.TranslateExtension { Text = "ConvertToOrganisationPost" }).ProvideValue(null);
            convertButton.SetBinding(Button.CommandProperty, new Binding("ConvertToOrganisationPostCommand"));
            convertButtonsStack.Children.Add(convertButton);

            Button dismissButton = new Button();
            dismissButton.SetValue(View.MarginProperty, new Thickness(0D, 0D, 0D, 5D));
            dismissButton.Text = (string)((IMarkupExtension)new global::Capture.Mobile.Extensions.TranslateExtension { Text = "Dismiss" }).ProvideValue(null);
            dismissButton.SetBinding(Button.CommandProperty, new Binding("DoNotConvertToOrganisationPostCommand"));
            convertButtonsStack.Children.Add(dismissButton);

            Button neverConvertButton = new Button();
            neverConvertButton.SetValue(View.MarginProperty, new Thickness(0D, 0D, 0D, 5D));
            neverConvertButton.Text = (string)((IMarkupExtension)new global::Capture.Mobile.Extensions.TranslateExtension { Text = "NeverConvertPost" }).ProvideValue(null);
            neverConvertButton.SetBinding(Button.CommandProperty, new Binding("NeverConvertToOrganisationPostCommand"));
            convertButtonsStack.Children.Add(neverConvertButton);

            convertStack.Children.Add(convertButtonsStack);
            mainList.Children.Add(convertStack);

            // Author header
            Grid headerGrid = new Grid();
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1D, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35D) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1D, GridUnitType.Star) });

            StackLayout avatarStack = new StackLayout();
            avatarStack.SetValue(Grid.RowProperty, 0);
            avatarStack.SetValue(Grid.ColumnProperty, 0);
            avatarStack.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
            global::Capture.Common.Controls.Avatar avatar = new global::Capture.Common.Controls.Avatar();
            avatar.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
            avatar.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Start);
            avatar.SetBinding(global::Capture.Common.Controls.Avatar.InitialsProperty, new Binding("Post.Initials"));
            avatar.SetBinding(global::Capture.Common.Controls.Avatar.ProfileAvatarProperty, new Binding("Post.ProfileAvatar"));
            avatar.SetBinding(VisualElement.BackgroundColorProperty, new Binding("Post.AvatarBackground"));
            avatar.SetValue(VisualElement.WidthRequestProperty, 35D);
            avatarStack.Children.Add(avatar);
            headerGrid.Children.Add(avatarStack);

            StackLayout summaryStack = new StackLayout();
            summaryStack.SetValue(Grid.ColumnProperty, 1);
            summaryStack.SetValue(Grid.RowProperty, 0);
            Label summaryLabel = new Label();
            summaryLabel.SetValue(View.MarginProperty, new Thickness(0D, 4D, 0D, 0D));
            summaryLabel.SetDynamicResource(VisualElement.StyleProperty, "TinyText");
            summaryLabel.SetBinding(Label.FormattedTextProperty, new Binding("Post.FormattedSummaryText"));
            summaryStack.Children.Add(summaryLabel);

            StackLayout createdStack = new StackLayout();
            createdStack.SetValue(StackLayout.OrientationProperty, StackOrientation.Horizontal);
            createdStack.SetValue(StackLayout.SpacingProperty, 0D);
            createdStack.SetValue(Xamarin.Forms.Layout.PaddingProperty, new Thickness(0D));
            createdStack.SetValue(View.MarginProperty, new Thickness(-12D, -4D, -10D, 0D));
            createdStack.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
            Label createdLabel = new Label();
            createdLabel.SetValue(View.MarginProperty, new Thickness(0D));
            createdLabel.SetDynamicResource(VisualElement.StyleProperty, "TinyText");
            createdLabel.SetValue(Label.TextProperty, "Created ");
            createdStack.Children.Add(createdLabel);
            Label createdDateLabel = new Label();
            createdDateLabel.SetValue(View.MarginProperty, new Thickness(0D));
            createdDateLabel.SetDynamicResource(VisualElement.StyleProperty, "TinyText");
            IValueConverter dateConverter = (IValueConverter)((IMarkupExtension)new global::Capture.Common.ValueConverters.RelativeDateTo_dd_MMM_yyyy_Converter()).ProvideValue(null);
            createdDateLabel.SetBinding(Label.TextProperty, new Binding("Post.DateCreated", converter: dateConverter));
            createdStack.Children.Add(createdDateLabel);
            summaryStack.Children.Add(createdStack);
            headerGrid.Children.Add(summaryStack);
            mainList.Children.Add(headerGrid);

            // Post text
            Label titleLabel = new Label();
            titleLabel.SetDynamicResource(VisualElement.StyleProperty, "HeadingText");
            titleLabel.SetBinding(Label.TextProperty, new Binding("Post.Title"));
            mainList.Children.Add(titleLabel);

            Label notesLabel = new Label();
            notesLabel.SetDynamicResource(VisualElement.StyleProperty, "SmallText");
            notesLabel.SetBinding(Label.TextProperty, new Binding("Post.Notes"));
            notesLabel.SetValue(View.MarginProperty, new Thickness(0D, 0D, 0D, 10D));
            mainList.Children.Add(notesLabel);

            Label nextStepsLabel = new Label();
            nextStepsLabel.SetDynamicResource(VisualElement.StyleProperty, "SmallText");
            nextStepsLabel.SetBinding(Label.TextProperty, new Binding("Post.NextSteps"));
            nextStepsLabel.SetValue(View.MarginProperty, new Thickness(0D, 0D, 0D, 10D));
            mainList.Children.Add(nextStepsLabel);

            // Achievements
            global::Capture.Common.Controls.StackList achievementsList = new global::Capture.Common.Controls.StackList();
            achievementsList.SetBinding(global::Capture.Common.Controls.StackList.ItemsSourceProperty, new Binding("Post.Achievements"));
            achievementsList.SetValue(View.MarginProperty, new Thickness(0D, 0D, 0D, 8D));
            DataTemplate achievementTemplate = new DataTemplate(new PostHeaderTemplate().LoadDataTemplate);
            achievementsList.SetValue(global::Capture.Common.Controls.StackList.ItemTemplateProperty, achievementTemplate);
            mainList.Children.Add(achievementsList);

            // Artifacts carousel
            global::Xamarin.Forms.CarouselView carousel = new global::Xamarin.Forms.CarouselView();
            carousel.SetBinding(VisualElement.IsVisibleProperty, new Binding("Post.Artifacts.Count"));
            carousel.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Post.Artifacts"));
            carousel.SetBinding(global::Xamarin.Forms.CarouselView.PositionProperty, new Binding("Position", BindingMode.TwoWay));
            carousel.ItemTemplate = (DataTemplate)resources["imageTemplateSelector"];
            carousel.SetValue(View.MarginProperty, new Thickness(0D, 0D, 0D, 0D));
            OnIdiom<double> carouselHeight = new OnIdiom<double>();
            carouselHeight.Phone = 250D;
            carouselHeight.Tablet = 400D;
            carousel.SetValue(VisualElement.HeightRequestProperty, (double)carouselHeight);
            mainList.Children.Add(carousel);

            global::Capture.Common.Controls.CarouselIndicators indicators = new global::Capture.Common.Controls.CarouselIndicators();
            indicators.SetValue(global::Capture.Common.Controls.CarouselIndicators.IndicatorHeightProperty, 16D);
            indicators.SetValue(global::Capture.Common.Controls.CarouselIndicators.IndicatorWidthProperty, 16D);
            indicators.SetBinding(VisualElement.IsVisibleProperty, new Binding("Post.Artifacts.Count"));
            indicators.SetValue(global::Capture.Common.Controls.CarouselIndicators.UnselectedIndicatorProperty, "Capture.Common.Resources.unselected_circle_blue.png");
            indicators.SetValue(global::Capture.Common.Controls.CarouselIndicators.SelectedIndicatorProperty, "Capture.Common.Resources.selected_circle_blue.png");
            indicators.SetBinding(global::Capture.Common.Controls.CarouselIndicators.PositionProperty, new Binding("Position"));
            indicators.SetBinding(global::Capture.Common.Controls.CarouselIndicators.ItemsSourceProperty, new Binding("Post.Artifacts"));
            mainList.Children.Add(indicators);

            // Linked posts
            StackLayout linkedStack = new StackLayout();
            IValueConverter notEmptyConverter = (IValueConverter)((IMarkupExtension)new global::Capture.Common.ValueConverters.NotNullOrEmptyCollectionToBooleanConverter()).ProvideValue(null);
            linkedStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("LinkedPosts", converter: notEmptyConverter));
            Label linkedLabel = new Label();
            linkedLabel.SetDynamicResource(VisualElement.StyleProperty, "HeadingText");
            linkedLabel.SetValue(Label.TextProperty, "Linked Observations:");
            linkedLabel.SetValue(View.MarginProperty, new Thickness(0D, 0D, 0D, 10D));
            linkedStack.Children.Add(linkedLabel);

            StackLayout linkedPostsLayout = new StackLayout();
            linkedPostsLayout.SetBinding(global::Xamarin.Forms.BindableLayout.ItemsSourceProperty, new Binding("LinkedPosts"));
            DataTemplate linkedPostTemplate = new DataTemplate(new LinkedObservationTemplate {
                parentValues = new object[] { linkedPostsLayout, linkedStack, mainList, scrollView, this }
            }.LoadDataTemplate);
            linkedPostsLayout.SetValue(global::Xamarin.Forms.BindableLayout.ItemTemplateProperty, linkedPostTemplate);
            linkedStack.Children.Add(linkedPostsLayout);
            mainList.Children.Add(linkedStack);

            // Comments
            Label commentsLabel = new Label();
            commentsLabel.SetDynamicResource(VisualElement.StyleProperty, "HeadingText");
            commentsLabel.Text = (string)((IMarkupExtension)new global::Capture.Mobile.Extensions.TranslateExtension { Text = "Comments" }).ProvideValue(null);
            mainList.Children.Add(commentsLabel);

            global::Capture.Common.Controls.StackList commentsList = new global::Capture.Common.Controls.StackList();
            commentsList.SetValue(View.MarginProperty, new Thickness(5D));
            commentsList.SetValue(VisualElement.BackgroundColorProperty, Color.White);
            commentsList.SetBinding(global::Capture.Common.Controls.StackList.ItemsSourceProperty, new Binding("Comments"));
            commentsList.ItemTemplate = (DataTemplate)resources["CommentTemplate"];
            mainList.Children.Add(commentsList);

            // New comment entry
            Grid commentGrid = new Grid();
            commentGrid.SetValue(View.VerticalOptionsProperty, LayoutOptions.Start);
            commentGrid.SetValue(View.MarginProperty, new Thickness(0D, 0D, 0D, 0D));
            commentGrid.SetValue(View.HorizontalOptionsProperty, LayoutOptions.StartAndExpand);
            commentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1D, GridUnitType.Star) });
            commentGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1D, GridUnitType.Star) });

            global::Capture.Common.Controls.BorderedEditor commentEditor = new global::Capture.Common.Controls.BorderedEditor();
            commentEditor.SetValue(Grid.RowProperty, 0);
            commentEditor.SetValue(Grid.ColumnProperty, 0);
            commentEditor.SetValue(VisualElement.HeightRequestProperty, 80D);
            commentEditor.SetBinding(Editor.TextProperty, new Binding("CommentText"));
            commentEditor.SetValue(VisualElement.WidthRequestProperty, 60D);
            OnIdiom<Thickness> editorPadding = new OnIdiom<Thickness>();
            editorPadding.Phone = new Thickness(20D, 15D, 140D, 15D);
            editorPadding.Tablet = new Thickness(20D, 15D, 60D, 15D);
            commentEditor.SetValue(global::Capture.Common.Controls.BorderedEditor.PaddingProperty, (Thickness)editorPadding);
            commentEditor.SetValue(InputView.KeyboardProperty, Keyboard.Create(KeyboardFlags.All));
            commentGrid.Children.Add(commentEditor);

            Label commentLengthLabel = new Label();
            commentLengthLabel.SetValue(Label.TextColorProperty, new Color(0.6078431606292725D, 0.6078431606292725D, 0.6078431606292725D, 1D));
            commentLengthLabel.SetDynamicResource(VisualElement.StyleProperty, "XSmallText");
            commentLengthLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
            commentLengthLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
            commentLengthLabel.SetValue(View.MarginProperty, new Thickness(0D, 0D, 34D, 3D));
            commentLengthLabel.SetValue(Grid.RowProperty, 0);
            commentLengthLabel.SetValue(Grid.ColumnProperty, 0);
            commentLengthLabel.SetBinding(Label.TextProperty, new Binding("CommentText.Length"));
            commentGrid.Children.Add(commentLengthLabel);

            Label separatorLabel = new Label();
            separatorLabel.SetValue(Label.TextColorProperty, new Color(0.6078431606292725D, 0.6078431606292725D, 0.6078431606292725D, 1D));
            separatorLabel.SetDynamicResource(VisualElement.StyleProperty, "XSmallText");
            separatorLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
            separatorLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
            separatorLabel.SetValue(View.MarginProperty, new Thickness(0D, 0D, 28D, 3D));
            separatorLabel.SetValue(Grid.RowProperty, 0);
            separatorLabel.SetValue(Grid.ColumnProperty, 0);
            separatorLabel.SetValue(Label.TextProperty, " / ");
            commentGrid.Children.Add(separatorLabel);

            Label maxLengthLabel = new Label();
            maxLengthLabel.SetValue(Label.TextColorProperty, new Color(0.6078431606292725D, 0.6078431606292725D, 0.6078431606292725D, 1D));
            maxLengthLabel.SetDynamicResource(VisualElement.StyleProperty, "XSmallText");
            maxLengthLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
            maxLengthLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.End);
            maxLengthLabel.SetValue(View.MarginProperty, new Thickness(0D, 0D, 10D, 3D));
            maxLengthLabel.SetValue(Grid.RowProperty, 0);
            maxLengthLabel.SetValue(Grid.ColumnProperty, 0);
            maxLengthLabel.SetValue(Label.TextProperty, "1500");
            commentGrid.Children.Add(maxLengthLabel);

            Button sendButton = new Button();
            sendButton.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
            sendButton.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            sendButton.SetValue(VisualElement.HeightRequestProperty, 40D);
            sendButton.SetValue(VisualElement.WidthRequestProperty, 40D);
            sendButton.SetDynamicResource(VisualElement.StyleProperty, "PrimaryButton");
            sendButton.SetValue(Grid.RowProperty, 0);
            sendButton.SetValue(Grid.ColumnProperty, 0);
            sendButton.SetBinding(Button.CommandProperty, new Binding("AddCommentCommand"));
            sendButton.SetValue(View.MarginProperty, new Thickness(0D, 0D, 10D, 0D));
            commentGrid.Children.Add(sendButton);

            global::FFImageLoading.Forms.CachedImage sendIcon = new global::FFImageLoading.Forms.CachedImage();
            sendIcon.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
            sendIcon.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
            sendIcon.SetValue(VisualElement.HeightRequestProperty, 20D);
            sendIcon.SetValue(VisualElement.WidthRequestProperty, 20D);
            sendIcon.SetValue(global::FFImageLoading.Forms.CachedImage.AspectProperty, Aspect.AspectFit);
            sendIcon.SetValue(Grid.RowProperty, 0);
            sendIcon.SetValue(Grid.ColumnProperty, 0);
            sendIcon.SetBinding(global::FFImageLoading.Forms.CachedImage.SourceProperty, new Binding("SendIcon"));
            sendIcon.SetValue(View.MarginProperty, new Thickness(0D, 0D, 18D, 0D));
            TapGestureRecognizer sendTap = new TapGestureRecognizer();
            sendTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("AddCommentCommand"));
            sendIcon.GestureRecognizers.Add(sendTap);
            commentGrid.Children.Add(sendIcon);

            mainList.Children.Add(commentGrid);

            scrollView.Content = mainList;
            this.SetValue(ContentPage.ContentProperty, scrollView);
        }
    }
}
