/*
 * Code-behind for a reply page. When shown, it fills the subject from the page model and adds a
 * Send toolbar button. On focus changes it swaps placeholder text in the subject and body fields,
 * and pushes edited text back to the page model. When it disappears, it removes itself from the
 * page-type cache and the navigation stack.
 */
using System.Linq;
using Capture.Mobile.Common;
using Capture.Mobile.Controls;
using Capture.Mobile.Extensions;
using Capture.Mobile.Resx;
using Capture.Common.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplyToMessagePage : CaptureBasePage<ReplyToMessagePageModel>
    {

        public ReplyToMessagePage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            var pm = this.GetPageModel<ReplyToMessagePageModel>();

            Device.BeginInvokeOnMainThread(() =>
            {
                Subject.Text = pm.GetSubjectText();
            });

            var replydButtonToolBarItem = new ToolbarItem(AppResources.Send,
            null,
            () => { OnReplyClicked(); },
           ToolbarItemOrder.Primary, 0);

            // The text check stops a second Send item being added each time the page reappears. No
            // button is added when the page model reports existing replies.
            if (this.ToolbarItems.All(x => x.Text != replydButtonToolBarItem.Text) && !pm.HasReplies)
            {
                this.ToolbarItems.Add(replydButtonToolBarItem);
            }

            base.OnAppearing();
        }

        private void OnReplyClicked()
        {
            this.GetPageModel<ReplyToMessagePageModel>().Reply();
        }

        void OnSubjectFocused(object sender, FocusEventArgs e)
        {
            // Only placeholder text is cleared, so typed text survives refocusing.
            if (Subject.Text == this.GetPageModel<ReplyToMessagePageModel>().PlaceholderSubject)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Subject.Text = string.Empty;
                });
            }
        }

        void OnSubjectUnfocused(object sender, FocusEventArgs e)
        {
            // Empty text restores the placeholder and is never sent to the page model. Otherwise
            // the words are capitalised before being shown and saved.
            if (string.IsNullOrEmpty(Subject.Text))
            {
                Subject.Text = this.GetPageModel<ReplyToMessagePageModel>().PlaceholderSubject;
            }
            else
            {
                Subject.Text = Subject.Text.UppercaseWords();
                this.GetPageModel<ReplyToMessagePageModel>().UpdateSubject(Subject.Text);
            }
        }

        void OnBodyFocused(object sender, FocusEventArgs e)
        {
            if (Body.Text == this.GetPageModel<ReplyToMessagePageModel>().PlaceholderBody)
            {
                Device.BeginInvokeOnMainThread(() =>
                {

                    Body.Text = string.Empty;
                });
            }
        }

        void OnBodyUnfocused(object sender, FocusEventArgs e)
        {
            // Same rule as the subject, but the body text is saved without changing its case.
            if (string.IsNullOrEmpty(Body.Text))
            {
                Body.Text = this.GetPageModel<ReplyToMessagePageModel>().PlaceholderBody;
            }
            else
            {
                this.GetPageModel<ReplyToMessagePageModel>().UpdateBody(Body.Text);
            }
        }

        protected override void OnDisappearing()
        {
            // Runs before removal from navigation, so the cached page for this model type is
            // dropped first.
            this.RemovePageTypeFromCache<ReplyToMessagePageModel>();
            Navigation.RemovePage(this);

            base.OnDisappearing();
        }

    }
}
