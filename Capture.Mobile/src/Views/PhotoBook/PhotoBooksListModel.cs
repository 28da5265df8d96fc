/*
 * Backs a page listing photo books. Init takes the photo book store from the application state,
 * asks it to synchronise, copies its current records and subscribes to its change stream, so every
 * update is merged by Id and the shown list is rebuilt. PreparePhotoBookList turns those records
 * into one row per book member who is enabled and not deleted, newest first, and replaces
 * PhotobooksList with a new collection. Commands built in Init order the selected books or preview
 * one, after connectivity checks. OnNavigateAway disposes the subscription that Init created.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Xamvvm;
using Xamarin.Forms;
using Plugin.Connectivity;
using WELVOTO.Mobile.Core.Extensions;
using Capture.Mobile.State.PhotoBooks;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Utils;

namespace Capture.Mobile.Views.PhotoBook
{
    public class PhotoBooksListModel : CaptureBasePageModel
    {
        private ObservableCollection<PhotoBookDetails> _photobooksList;
        private ICommand _createOrderCommand;
        private ICommand _createPhotoBookCommand;
        private bool _loading;
        private bool _loadingPhotobooksList;
        private ICommand _previewPhotoBook;

        public ObservableCollection<PhotoBookDetails> PhotobooksList
        {
            get
            {
                return _photobooksList;
            }
            set
            {
                // For an ObservableCollection, Equals compares references, so assigning a newly
                // built collection always raises the change notification. This is how
                // PreparePhotoBookList refreshes the bound list.
                if (Equals(_photobooksList, value))
                {
                    return;
                }
                _photobooksList = value;
                OnPropertyChanged(nameof(PhotobooksList));
            }
        }

        public ICommand CreateOrderCommand
        {
            get
            {
                return _createOrderCommand;
            }
            set
            {
                if (Equals(_createOrderCommand, value))
                {
                    return;
                }
                _createOrderCommand = value;
                OnPropertyChanged(nameof(CreateOrderCommand));
            }
        }

        public ICommand CreatePhotoBookCommand
        {
            get
            {
                return _createPhotoBookCommand;
            }
            set
            {
                if (Equals(_createPhotoBookCommand, value))
                {
                    return;
                }
                _createPhotoBookCommand = value;
                OnPropertyChanged(nameof(CreatePhotoBookCommand));
            }
        }

        public bool Loading
        {
            get
            {
                return _loading;
            }
            set
            {
                if (_loading == value)
                {
                    return;
                }
                _loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        public bool LoadingPhotobooksList
        {
            get
            {
                return _loadingPhotobooksList;
            }
            set
            {
                if (_loadingPhotobooksList == value)
                {
                    return;
                }
                _loadingPhotobooksList = value;
                OnPropertyChanged(nameof(LoadingPhotobooksList));
            }
        }

        public ICommand PreviewPhotoBook
        {
            get
            {
                return _previewPhotoBook;
            }
            set
            {
                if (Equals(_previewPhotoBook, value))
                {
                    return;
                }
                _previewPhotoBook = value;
                OnPropertyChanged(nameof(PreviewPhotoBook));
            }
        }

        public event EventHandler<string> DisplayAlertRequest;

        /// <summary>
        /// Raw records from the store, matched by Id. Init fills it and each store notification
        /// updates it; PreparePhotoBookList reads it.
        /// </summary>
        private List<PhotoBookDetail> _photoBookDetails = new List<PhotoBookDetail>();

        private PhotoBookStore _photoBookStore;

        /// <summary>
        /// Disposed in OnNavigateAway so that store updates stop rebuilding the list while the page
        /// is not shown.
        /// </summary>
        private IDisposable _subscriptionHandle;

        private ApplicationState _appState;

        public PhotoBooksListModel()
        {
            PhotobooksList = new ObservableCollection<PhotoBookDetails>();

            // This stays true when Init finds no App instance or no App.State, because only that
            // branch clears it.
            Loading = true;

            // Created here rather than in Init, so it exists before Init runs; navigation is sent
            // to the main thread.
            CreatePhotoBookCommand = new BaseCommand(
                (x) =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await SafeNavigate(new CreatePhotoBookModel());
                    });
                });
        }

        internal override async Task Init()
        {
            if ((App)Application.Current != null)
            {
                _appState = App.State;

                if (_appState != null)
                {
                    Loading = false;
                    LoadingPhotobooksList = true;

                    _photoBookStore = _appState.PhotoBooks;
                    _photoBookStore?.SynchroniseAll();
                    // The snapshot is taken before subscribing, so later changes arrive through
                    // the subscription and are merged into it.
                    _photoBookDetails = _photoBookStore.GetState().ToList();
                    _subscriptionHandle = _photoBookStore.Observe().Subscribe(photoBook =>
                    {
                        // A null notification merges nothing but still rebuilds the list from the
                        // current records.
                        if (photoBook != null)
                        {
                            // The predicate matches on Id, so a newer version of an existing book
                            // takes that book's place rather than adding a second copy.
                            _photoBookDetails.AddOrReplace(photoBook, p => p.Id == photoBook.Id);
                        }

                        PreparePhotoBookList();
                    });
                    // First build from the snapshot, in case no notification arrives straight
                    // away.
                    PreparePhotoBookList();
                    LoadingPhotobooksList = false;
                }
            }
            CreateOrderCommand = new BaseCommand(
                async (p) =>
                {
                    // With no row selected, the user gets a prompt and nothing else happens.
                    if (!PhotobooksList.Any(x => x.IsSelected))
                    {
                        await ((CaptureBasePage<PhotoBooksListModel>)this.GetCurrentPage()).DisplayAlert(AppResources.Attention, "Please select one or more photoBook", AppResources.OkButton);
                        return;
                    }
                    if (PhotobooksList != null && PhotobooksList.Count > 0)
                    {
                        if (!CrossConnectivity.Current.IsConnected)
                        {
                            DisplayAlertRequest?.Invoke(this, AppResources.NoInternet);
                            return;
                        }
                        // Navigation only continues when the user answers with the Yes button.
                        if (await ((CaptureBasePage<PhotoBooksListModel>)this.GetCurrentPage()).DisplayAlert(AppResources.YesToConfirm, "Have you reviewed the content of all of the selected PhotoBooks selected for this order?", AppResources.YesButton, AppResources.NoButton))
                        {
                            // Rows are per member, so a book with two members gives two rows with
                            // the same Id. Selecting both rows puts that Id in this list twice.
                            List<Guid> selectedPhotobooks = PhotobooksList.Where(b => b.IsSelected).Select(x => x.Id).ToList();

                            if (selectedPhotobooks != null && selectedPhotobooks.Count > 0)
                            {
                                await SafeNavigate(new CreateOrderModel(selectedPhotobooks));
                            }
                        }
                    }
                });
            PreviewPhotoBook = new BaseCommand<Guid>(
                async (photoBookId) =>
                {
                    // Every row of a book is built from the same record, so the first row with
                    // this Id holds that book's preview artifacts.
                    var photoBook = PhotobooksList.First(x => x.Id == photoBookId);

                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        DisplayAlertRequest?.Invoke(this, AppResources.NoInternet);
                        return;
                    }
                    // A null or empty artifact list means there is no preview to show yet, so the
                    // user gets a message instead of the preview page.
                    if (photoBook.PreviewImageArtifacts == null || photoBook.PreviewImageArtifacts.Count == 0)
                    {
                        await ((CaptureBasePage<PhotoBooksListModel>)this.GetCurrentPage()).DisplayAlert("Photobook", "We are generating preview for this Photobook. Please come back after 5 minutes.", AppResources.OkButton);
                        return;
                    }
                    await SafeNavigate(new PreviewPhotoBookModel(photoBook));
                });

            // The base Init runs only after both commands are assigned.
            await base.Init();
        }

        internal override void OnNavigateAway()
        {
            // Init subscribes again when the list shows once more.
            _subscriptionHandle?.Dispose();
            base.OnNavigateAway();
        }

        /// <summary>
        /// Rebuilds the displayed rows from _photoBookDetails and the member summaries in the app
        /// state. Init and each store notification call it.
        /// </summary>
        private void PreparePhotoBookList()
        {
            LoadingPhotobooksList = true;
            // Only members who are enabled and not deleted can give a row. If MemberSummaries is
            // null, the book records give no rows.
            var memberSummaries = _appState.MemberSummaries?.Where(m => m.IsEnabled && !m.IsDeleted).ToList();
            List<PhotoBookDetails> tempphotobooklist = new List<PhotoBookDetails>();
            // When there are no records, the user gets the no-books alert and PhotobooksList keeps
            // its earlier contents.
            if (_photoBookDetails != null && _photoBookDetails.Count > 0)
            {
                Loading = true;
                foreach (var photoBook in _photoBookDetails)
                {
                    if (photoBook != null && photoBook.MemberIds != null)
                    {
                        foreach (var memberId in photoBook.MemberIds)
                        {
                            // A member Id with no matching summary is skipped. For example,
                            // MemberIds [A, B] with B deleted gives one row, carrying A's full
                            // name.
                            var memberDetails = memberSummaries?.FirstOrDefault(m => m.Id == memberId);

                            if (memberDetails != null)
                            {
                                // The seventh argument is the total price. For example, BookPrice
                                // 20 and ExtraPagesPrice 5 give 25, and both parts are also passed
                                // on their own.
                                tempphotobooklist.Add(new PhotoBookDetails(
                                    photoBook.Id,
                                    photoBook.Title,
                                    memberDetails.FullName,
                                    photoBook.DateFrom,
                                    photoBook.DateTo,
                                    photoBook.PdfPageCount,
                                    photoBook.BookPrice + photoBook.ExtraPagesPrice,
                                    photoBook.DateCreated,
                                    photoBook.BookPrice,
                                    photoBook.ExtraPagesPrice,
                                    0,
                                    photoBook.PreviewImageArtifacts));
                            }
                        }
                    }
                }
                LoadingPhotobooksList = false;
                Loading = false;
            }
            else
            {
                DisplayAlertRequest?.Invoke(this, AppResources.NoPhotoBooks);
                Loading = false;
                return;
            }

            // Rows are sorted by creation date, newest first. Rows of the same book share a date,
            // so they stay next to each other.
            tempphotobooklist = tempphotobooklist.OrderByDescending(p => p.DateCreated).ToList();
            // A new collection is assigned, not the old one changed, so the PhotobooksList setter
            // raises its change notification.
            PhotobooksList = new ObservableCollection<PhotoBookDetails>(tempphotobooklist);
        }

    }
}
