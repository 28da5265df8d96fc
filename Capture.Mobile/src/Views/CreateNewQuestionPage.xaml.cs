/*
 * Runs the page where a user writes a new question, or edits an existing draft. Each time the page
 * appears it adds its toolbar items, list selection handlers and page model events, and it removes
 * the toolbar items and model events when it disappears. The To, Message and Subject fields show
 * placeholder strings from the page model whenever they hold no real text. Body and subject edits
 * go to the model when a field loses focus. When the model raises ModelReady, the page fills all
 * three fields from it on the main thread.
 */
using System;
using System.Linq;
using Capture.Common.Common;
using Capture.Mobile.Resx;
using WELVOTO.Mobile.Core.State;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Capture.Mobile.Common;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.Collections.Generic;
using Xamvvm;

namespace Capture.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateNewQuestionPage : CaptureBasePage<CreateNewQuestionPageModel>
    {
        public CreateNewQuestionPage()
        {
            InitializeComponent();


            // KeyboardFlags.All turns on capitalization, spellcheck and suggestions for both the
            // body and the subject editors.
            Message.Keyboard = Keyboard.Create(KeyboardFlags.All);
            Subject.Keyboard = Keyboard.Create(KeyboardFlags.All);
        }

        protected override void OnAppearing()
        {
            var model = this.GetPageModel<CreateNewQuestionPageModel>();

            // Clearing SelectedItem makes a tap act as a momentary action rather than a lasting
            // highlight. Clearing it raises ItemSelected again with null, and the null check ends
            // that second call.
            QuestionsList.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null) return;
                ((ListView)sender).SelectedItem = null;
            };

            // The attachment button is icon-only (empty text) and starts the upload flow in
            // UploadFile.
            ToolbarItems.Add(new ToolbarItem(string.Empty, "attachment.png", () => UploadFile(this, EventArgs.Empty), ToolbarItemOrder.Primary, 0));
            // Delete is offered only for an existing message whose author is the signed-in user
            // and which is not marked read-only.
            if (model.CurrentMessage != null
                && model.CurrentMessage.AuthorUserId == DeviceSettings.Instance.UserId
                && !model.CurrentMessage.ReadOnly)
            {
                ToolbarItems.Add(new ToolbarItem(AppResources.Delete, null, OnDelete, ToolbarItemOrder.Primary, 0));
            }

            LstFile.ItemSelected += (sender, e) =>
            {
                if (e.SelectedItem == null) return;
                ((ListView)sender).SelectedItem = null;
            };

            // These two subscriptions are undone in OnDisappearing, so each appearance of the page
            // holds a single pair.
            model.ModelReady += ModelReady;
            model.DisplayAlertRequest+=DisplayAlertRequest;

            base.OnAppearing();
        }

        /// <summary>
        /// Appends three fixed file entries on the main thread, then sets list visibility from
        /// whether the list now has any items.
        /// </summary>
        void OnAttachFiles()
        {
            var pm = this.GetPageModel<CreateNewQuestionPageModel>();
            if (pm != null)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    pm.FilesList.AddRange(new List<ViewModels.FileItem>
                    {
                        new ViewModels.FileItem("File1")
                        {
                            FileName = "File1.pdf"
                        },
                        new ViewModels.FileItem("File2")
                        {
                            FileName = "File2.txt"
                        },
                        new ViewModels.FileItem("File3")
                        {
                            FileName = "File3.png"
                        }
                    });

                    pm.IsFileListVisible = pm.FilesList != null && pm.FilesList.Any();
                });
            }
        }

        /// <summary>
        /// Waits for the model's document upload to finish, then shows the file list only if it
        /// holds at least one file. An empty list leaves visibility as it was.
        /// </summary>
        async void UploadFile(object sender, System.EventArgs e)
        {
            var pm = this.GetPageModel<CreateNewQuestionPageModel>();
            await pm.UploadDocs();
            if (pm?.FilesList?.Count > 0)
            {
                pm.IsFileListVisible = true;
            }
        }

        /// <summary>
        /// The draft deletion is queued on the main thread and awaited there, so this toolbar
        /// callback returns at once.
        /// </summary>
        private void OnDelete()
        {
            var pm = this.GetPageModel<CreateNewQuestionPageModel>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                await pm?.DeleteDraftMessage();
            });
        }

        /// <summary>
        /// Clearing the toolbar lets the next OnAppearing rebuild it from scratch without duplicate
        /// buttons. Removing the page model type from the cache makes later lookups create a fresh
        /// model.
        /// </summary>
        protected override void OnDisappearing()
        {
            var pm = this.GetPageModel<CreateNewQuestionPageModel>();
            pm.ModelReady -= ModelReady;
            this.RemovePageTypeFromCache<CreateNewQuestionPageModel>();
            ToolbarItems.Clear();
            pm.DisplayAlertRequest -= DisplayAlertRequest;
            base.OnDisappearing();
        }

        /// <summary>
        /// The model sends this once its data is loaded. The file list is shown if files exist. The
        /// field texts are set on the main thread because the recipient text is fetched
        /// asynchronously.
        /// </summary>
        protected void ModelReady(object sender, bool e)
        {
            var model = this.GetPageModel<CreateNewQuestionPageModel>();
            if (model != null)
            {
                if (model.FilesList != null && model.FilesList.Any())
                {
                    model.IsFileListVisible = true;
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    To.Text = await model.GetToTextAsync();
                    Message.Text = model.GetBodyText();
                    Subject.Text = model.GetSubjectText();
                });
            }
        }

        /// <summary>
        /// The To field is never typed into: focus is dropped at once and an action sheet asks for
        /// the recipient type. Cancel or dismissal returns a value that matches neither option, so
        /// nothing is passed to the model.
        /// </summary>
        private async void OnToFocused(object sender, FocusEventArgs e)
        {
            To.Unfocus();
            var answer = await DisplayActionSheet(AppResources.SelectUserType, AppResources.CancelButton, null, AppResources.MemberProxy, AppResources.Employee);
            if (answer == AppResources.MemberProxy || answer == AppResources.Employee)
            {
                var model = this.GetPageModel<CreateNewQuestionPageModel>();
                model.RecipientSelection(answer);
            }
        }

        /// <summary>
        /// An empty field, or one already showing the hint, gets the To placeholder back.
        /// </summary>
        private void OnToUnfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(To.Text) || To.Text == this.GetPageModel<CreateNewQuestionPageModel>().PlaceholderTo)
            {
                To.Text = this.GetPageModel<CreateNewQuestionPageModel>().PlaceholderTo;
            }
     
        }

        /// <summary>
        /// The placeholder is cleared only when the body still shows the hint, so text the user
        /// already typed is kept.
        /// </summary>
        private void OnBodyFocused(object sender, FocusEventArgs e)
        {
            if (Message.Text == this.GetPageModel<CreateNewQuestionPageModel>().PlaceholderBody)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Message.Text = string.Empty;
                });
            }
        }

        private void OnBodyUnfocused(object sender, FocusEventArgs e)
        {
            // Empty text restores the hint and clears the body held by the model.
            if (string.IsNullOrEmpty(Message.Text))
            {
                this.GetPageModel<CreateNewQuestionPageModel>().UpdateBody(string.Empty);
                Message.Text = this.GetPageModel<CreateNewQuestionPageModel>().PlaceholderBody;
            }
            else
            {
                this.GetPageModel<CreateNewQuestionPageModel>().UpdateBody(Message.Text);
            }
        }

        private void OnSubjectFocused(object sender, FocusEventArgs e)
        {
            if (Subject.Text == this.GetPageModel<CreateNewQuestionPageModel>().PlaceholderSubject)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Subject.Text = string.Empty;
                });
            }
        }

        /// <summary>
        /// Empty text resets the model's subject and restores the hint. Otherwise the subject is
        /// changed by UppercaseWords first, so the field and the model hold the same text.
        /// </summary>
        private void OnSubjectUnfocused(object sender, FocusEventArgs e)
        {
            if (string.IsNullOrEmpty(Subject.Text))
            {
                this.GetPageModel<CreateNewQuestionPageModel>().UpdateSubject(string.Empty);
                Subject.Text = this.GetPageModel<CreateNewQuestionPageModel>().PlaceholderSubject;
            }
            else
            {
                Subject.Text = Capture.Common.Common.Utils.UppercaseWords(Subject.Text);
                this.GetPageModel<CreateNewQuestionPageModel>().UpdateSubject(Subject.Text);
            }
        }

        /// <summary>
        /// Shows each message string from the model in a dialog titled with this page's title.
        /// </summary>
        async void DisplayAlertRequest(object sender, string e)
        {
            await this.DisplayAlert(Title, e, AppResources.OkButton);
        }
    }
}
