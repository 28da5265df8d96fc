/*
 * Shows the current user's notifications as a list, drawn from a notification store. Only
 * notifications tied to posts the post store knows are kept, newest first, each tinted by read
 * state. Init builds the list and subscribes to store changes so the list is rebuilt on the main
 * thread. It also marks listed notifications as seen and creates the navigate and delete commands.
 * Read, seen and removal changes are dispatched to the store on background tasks, and the list
 * catches up through the subscription.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Shared.Transport;
using Capture.Mobile.State.Notifications;
using Capture.Mobile.State.Notifications.Events;
using Capture.Mobile.State.Posts;
using WELVOTO.Mobile.Core;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Utils;
using Xamarin.Forms;
using Xamvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Capture.Mobile.Views {
	/// <summary>
	/// Pairs a store notification with the background color its row is drawn with.
	/// </summary>
	public class NotificationViewModel {
		public Notification              OriginalNotification { get; set; }
		public Xamarin.Forms.Color NotificationColor    { get; set; }
	}


	public class NotificationsPageModel : CaptureBasePageModel {
		private readonly NotificationStore _notificationStore;
		private readonly PostDetailStore   _postStore;

		private          System.IDisposable      _notificationsHandle;
		private          ImageSource       _removeNotificationIcon;
		private          ObservableCollection<NotificationViewModel> _notificationsList;

		private bool _noNewNotifications;
		/// <summary>
		/// Set by MarkNotificationsAsSeen and cleared by OnNavigateAway; it also decides whether
		/// the subscription is disposed.
		/// </summary>
		public  bool IsBusy;


		public ImageSource RemoveNotificationIcon {
			get => _removeNotificationIcon;
			set {
				if (Equals(_removeNotificationIcon, value)) return;
				_removeNotificationIcon = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<NotificationViewModel> NotificationsList {
			get => _notificationsList;
			set {
				if (Equals(_notificationsList, value)) return;
				_notificationsList = value;
				OnPropertyChanged();
			}
		}

		public bool NoNewNotifications {
			get => _noNewNotifications;
			set {
				if (_noNewNotifications == value) return;
				_noNewNotifications = value;
				OnPropertyChanged();
			}
		}

		private ICommand _navigateCommand;
		private ICommand _deleteCommand;

		public ICommand NavigateCommand {
			get => _navigateCommand;
			set {
				if (Equals(_navigateCommand, value)) return;
				_navigateCommand = value;
				OnPropertyChanged();
			}
		}

		public ICommand DeleteCommand {
			get => _deleteCommand;
			set {
				if (Equals(_deleteCommand, value)) return;
				_deleteCommand = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Stores are assigned only when the running application is App and its State exists.
		/// NoNewNotifications starts true and changes only when a store event arrives.
		/// </summary>
		public NotificationsPageModel() {
			if (Xamarin.Forms.Application.Current is App) {
				var state = App.State;
				if (state != null) {
					_notificationStore = state.Notifications;
					_postStore         = state.Posts;
				}
			}

			RemoveNotificationIcon = ResourceImage.RemoveNotificationIcon;
			NoNewNotifications     = true;
		}

		/*
		 * Clear all notifications in its entirety
		 */
		public void ClearAll() {
			// NotificationsList must already exist, so Init has to run first. Each item dispatches
			// its own NotificationRemoved, and the visible list changes only when the subscription
			// rebuilds it.
			Task.Run(
				() => {
					NotificationsList.ForEach(x => _notificationStore.Dispatch<NotificationStore>(new NotificationRemoved(x.OriginalNotification.Id)));
				}
			);
		}

		/*
		 * Delete notification
		 */
		private void Delete(Notification notification) {
			Task.Run(
				() => {
						_notificationStore.Dispatch<NotificationStore>(new NotificationRemoved(notification.Id));
				}
			);
		}

		internal override async Task Init() {
			/*
			 * See if there are any unread notifcations
			 */
			NotificationsList = new ObservableCollection<NotificationViewModel>(GetNotifications());

			/*
			 * Observe stream for new stuff
			 */
			_notificationsHandle = _notificationStore
								   .Observe<Notification>()
								   .Subscribe(
										  notification => {
											  // The rebuild is marshalled to the main thread
											  // because these properties are bound to the UI.
											  // Replacing the whole collection raises a single
											  // change notification.
											  Device.BeginInvokeOnMainThread(() => {
													  NotificationsList = new ObservableCollection<NotificationViewModel>(GetNotifications());

													  // For example, if the last notification is removed,
													  // the rebuilt list is empty and the empty-state flag
													  // becomes true.
													  if (!NotificationsList.Any()) {
														  NoNewNotifications = true;
													  } else {
														  NoNewNotifications = false;
													  }
												  }
											  );
										  }
									  );


			// Runs after subscribing, so seen events dispatched here also trigger list rebuilds.
			MarkNotificationsAsSeen();
			NavigateCommand = new BaseCommand(
				async param => {
					var notification = ((NotificationViewModel) param).OriginalNotification;
					// Awaiting the read dispatch means it finishes before the page navigates away.
					await Task.Run(() => {
							// Mark Notification as Read
							_notificationStore.Dispatch<NotificationStore>(new NotificationRead(notification.Id));
						}
					);
					if (notification.NotificationEntityType == PushNotificationEntityType.Messaging) {
						var dest = new MessageDetailPageModel(notification.EntityId);
						await this.SafeNavigate(dest);
					} else {
						// Non-messaging entries open post detail by EntityId, falling back to
						// PostId when EntityId is Guid.Empty.
						var dest = new PostDetailModel(notification.EntityId != System.Guid.Empty ? notification.EntityId : notification.PostId);
						await this.SafeNavigate(dest);
					}
				}
			);

			DeleteCommand = new Command<NotificationViewModel>(n => Delete(n.OriginalNotification));
			await base.Init();
		}

		private List<NotificationViewModel> GetNotifications() {
			// A notification is kept only if it belongs to the signed-in user and its PostId is
			// among the post store's ids.
			var postIds = _postStore.GetItemIds();
			return _notificationStore
				   .GetItems(n => n.UserId == DeviceSettings.Instance.UserId && postIds.Contains(n.PostId))
				   .OrderByDescending(n => n.Timestamp)
				   .Select(n => NotificationToViewModel(n)).ToList();
		}

		private NotificationViewModel NotificationToViewModel(Notification notification) {
			// Read notifications show light gray and unread ones show white.
			var viewModel = new NotificationViewModel {
				OriginalNotification = notification,
				NotificationColor    = notification.Read ? Color.LightGray : Color.White
			};

			return viewModel;
		}

		private void MarkNotificationsAsSeen() {
			// Guards against dispatching seen events twice until OnNavigateAway clears the flag.
			if (IsBusy) return;

			IsBusy = true;
			NotificationsList.ForEach(
				x => {
					if (x.OriginalNotification.UserId == DeviceSettings.Instance.UserId) {
						Task.Run(
							() => {
								// Mark Notification as Seen
								_notificationStore.Dispatch<NotificationStore>(new NotificationSeen(x.OriginalNotification.Id));
							}
						);
					}
				}
			);
		}

		/// <summary>
		/// The handle is disposed only if MarkNotificationsAsSeen ran. Clearing IsBusy lets a later
		/// Init mark notifications as seen again.
		/// </summary>
		internal override void OnNavigateAway() {
			if (IsBusy) {
				_notificationsHandle.Dispose();
				IsBusy = false;
			}

			base.OnNavigateAway();
		}
	}
}
