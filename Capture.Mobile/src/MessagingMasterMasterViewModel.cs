using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Extensions;
using Capture.Mobile.Views;
using Capture.Mobile.ViewModels.Extensions;
using WELVOTO.Mobile.Core.State;
using Xamvvm;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Common.Models;
using Capture.Mobile.Shared.ReadModels;
using Plugin.DeviceInfo;

namespace Capture.Mobile
{
    /// <summary>
    /// Menu model for the messaging master page, with inbox, outbox, drafts, sent and
    /// back-to-timeline entries built in Init.
    /// </summary>
    public class MessagingMasterMasterViewModel : CaptureBasePageModel
    {
        #region Fields

        private ObservableCollection<MessagingMasterMenuItem> _menuItems;
        private ImageSource _hamburgerIcon;
        private ImageSource _composeMessageIcon;
        private Command _NewMessageCommand;

        #endregion

        #region Props

        public ObservableCollection<MessagingMasterMenuItem> MenuItems
        {
            get { return _menuItems; }
            set
            {
                // Assigning the same instance again raises no change notification; the other
                // setters follow the same rule.
                if (Equals(_menuItems, value)) return;

                _menuItems = value;
                OnPropertyChanged();
            }
        }
        public ImageSource HamburgerIcon
        {
            get { return _hamburgerIcon; }
            set
            {
                if (Equals(_hamburgerIcon, value)) return;
                _hamburgerIcon = value;
                OnPropertyChanged();
            }
        }
        public ImageSource ComposeMessageIcon
        {
            get { return _composeMessageIcon; }
            set
            {
                if (Equals(_composeMessageIcon, value)) return;
                _composeMessageIcon = value;
                OnPropertyChanged();
            }
        }

        public Command NewMessageCommand
        {
            get { return _NewMessageCommand; }
            set
            {
                if (Equals(_NewMessageCommand, value)) return;

                _NewMessageCommand = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// The unread count is taken once here, so the inbox title does not change until Init runs
        /// again.
        /// </summary>
        internal async override Task Init()
        {
            var titleInbox = AppResources.Inbox;
            // Without a current app or state the inbox title keeps no count.
            if((App) App.Current != null)
            {
                var state = App.State;
                if(state != null)
                {
                    // Counts messages visible to this device's user in which that user is a
                    // recipient who has not read it.
                    var unreadMessages = state.Messages.Count(m=>m.IsMessagesVisible(DeviceSettings.Instance.UserId) && m.Recipients.Any(r=>r.UserId == DeviceSettings.Instance.UserId && !r.Read));
                    if(unreadMessages > 0)
                    {
                        // For example, three unread messages give the inbox title followed by
                        // "(3)" with no space; zero leaves it plain.
                        titleInbox = $"{titleInbox}({unreadMessages})";
                    }
                }
            }
            NewMessageCommand = new Command(
                async (param) =>
                {
                    // Each tap passes a newly generated Guid, and the master pane is hidden only
                    // after navigation has been awaited.
                    await this.Navigate<CreateNewQuestionPageModel, MessagingViewModel, MessagingAppModel>(new CreateNewQuestionPageModel(Guid.NewGuid()));
                    (Application.Current.MainPage as MasterDetailPage).IsPresented = false;
                });

            var newMenuItems = new List<MessagingMasterMenuItem> 
            {
                new MessagingMasterMenuItem
                {
                    // Every entry awaits its navigation before hiding the master pane.
                    Command = new Command(async (param) => {
                        await this.Navigate<MessagingViewModel, MessagingViewModel, MessagingAppModel>(new MessagingViewModel(MessageListType.Received));
                        (Application.Current.MainPage as MasterDetailPage).IsPresented = false;
                    }),
                    Title = titleInbox,
                    Icon = ResourceImage.AllNewMessages
                },
                new MessagingMasterMenuItem
                {
                    Command = new Command(async (param) => {
                        await this.Navigate<MessagingViewModel, MessagingViewModel, MessagingAppModel>(new MessagingViewModel(MessageListType.Outbox));
                        (Application.Current.MainPage as MasterDetailPage).IsPresented = false;
                    }),
                    Title = AppResources.Outbox,
                    Icon = ResourceImage.OutboxMessages
                },
                new MessagingMasterMenuItem
                {
                    Command = new Command(async (param) => {
                        await this.Navigate<MessagingViewModel, MessagingViewModel, MessagingAppModel>(new MessagingViewModel(MessageListType.Draft));
                        (Application.Current.MainPage as MasterDetailPage).IsPresented = false;
                    }),
                    Title = AppResources.Drafts,
                    Icon = ResourceImage.DraftMessages

                },
                new MessagingMasterMenuItem
                {
                    Command = new Command(async (param) => {
                        await this.Navigate<MessagingViewModel, MessagingViewModel, MessagingAppModel>(new MessagingViewModel(MessageListType.Sent));
                        (Application.Current.MainPage as MasterDetailPage).IsPresented = false;
                    }),
                    Title = AppResources.Sent,
                    Icon = ResourceImage.SentMessages
                },
                new MessagingMasterMenuItem
                {
                    Command =new Command(async (param) => {
                        // Unlike the other entries, this one calls SetNewRoot instead of Navigate.
                        await this.SetNewRoot<LoggedInAppModel>(true);
                        (Application.Current.MainPage as MasterDetailPage).IsPresented = false;
                    }),
                    Title = AppResources.BackToTimeline,
                    Icon = ResourceImage.ArrowRight
                }
            };

            // A new collection is assigned rather than filling the old one, so bindings get a
            // single property change for the whole list.
            MenuItems = new ObservableCollection<MessagingMasterMenuItem>(newMenuItems);

            // Base initialisation runs only after the command and menu are in place.
            await base.Init();
        }
        #endregion

        /// <summary>
        /// Icons are set once here, before Init, and do not depend on state.
        /// </summary>
        public MessagingMasterMasterViewModel()
        {
            HamburgerIcon = ResourceImage.Hamburger;
            ComposeMessageIcon = ResourceImage.NewMessage;
        }
    }
    
    public class MessagingMasterMenuItem
    {
        public MessagingMasterMenuItem()
        {
            // Every item targets MessagingMasterDetail by default, and Id stays 0 unless set.
            TargetType = typeof(MessagingMasterDetail);
        }
        public int Id { get; set; }
        public string Title { get; set; }
        public Type TargetType { get; set; }
        public System.Windows.Input.ICommand Command { get; set; }
        public ImageSource Icon { get; set; }
    }
}
