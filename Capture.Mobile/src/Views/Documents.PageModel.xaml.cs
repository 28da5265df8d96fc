/*
 * Loads the documents for the logged-in user's organisation into a bindable list. It also exposes
 * commands to open a document's detail page or download its attachment. Init fetches the documents
 * first, then creates both commands, then runs base initialisation, so the commands are null while
 * the first fetch is running. GetDocuments reads the organisation id from the user summary and
 * asks the documents service for that organisation's summaries. MapDocuments then turns those
 * summaries into Document items. The fetch and the download both use the Loading flag to drive a
 * busy indicator.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.Extensions;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.ViewModels;
using Plugin.Connectivity;
using Xamvvm;

namespace Capture.Mobile.Views
{
    public class Documents : CaptureBasePageModel
    {
        private readonly IUserService _userService;
        private readonly IDocumentsService _documentsService;
        private readonly IFileDownloader _fileDownloader;
        /// <summary>
        /// Refreshed from the user summary on every fetch and read only inside GetDocuments.
        /// </summary>
        private Guid organisationId;
        private ObservableCollection<Document> documentsList;

        public ObservableCollection<Document> DocumentsList
        {
            get => documentsList;
            // Replacing the collection also raises HasNoDocuments, because that value is computed
            // from this list and has no change signal of its own.
            private set
            {
                if (Equals(documentsList, value)) return;
                documentsList = value;
                OnPropertyChanged(nameof(HasNoDocuments));
                OnPropertyChanged(nameof(DocumentsList));
            }
        }

        private ICommand openDocumentDetail;

        public ICommand OpenDocumentDetail
        {
            get => openDocumentDetail;
            private set
            {
                if (Equals(openDocumentDetail, value)) return;
                openDocumentDetail = value;
                OnPropertyChanged(nameof(OpenDocumentDetail));
            }
        }

        ICommand downloadAttachment;

        public ICommand DownloadAttachment
        {
            get { return downloadAttachment; }
            private set
            {
                if (Equals(downloadAttachment, value))
                    return;
                downloadAttachment = value;
                OnPropertyChanged(nameof(DownloadAttachment));
            }
        }

        /// <summary>
        /// True for a null or empty list. It is only re-announced when the whole collection is
        /// replaced, not when items are added to or removed from it.
        /// </summary>
        public bool HasNoDocuments => DocumentsList == null || DocumentsList.Count == 0;

        bool loading;
        public bool Loading
        {
            get => loading;
            set
            {
                if (loading == value) return;
                loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        public Documents()
        {
            _userService = new UserService();
            _documentsService = new DocumentsService();
            _fileDownloader = new FileDownloader();

            // Starting with an empty list makes HasNoDocuments true before the first fetch, and it
            // also turns on the offline check in GetDocuments.
            DocumentsList = new ObservableCollection<Document>();
            Loading = false;
        }

        internal override async Task Init()
        {
            await GetDocuments();

            // A parameter that is not a Document is ignored. The click is reported only after
            // navigation has been awaited.
            OpenDocumentDetail = new BaseCommand(async param =>
            {
                if (param is Document document)
                {
                    await OpenDetail(document);

                    Utils.SendDataToAmplitude("DocumentsDetailPage_Open_Click");
                }
            });

            DownloadAttachment = new BaseCommand(async param =>
            {
                // Only a non-empty string URL starts a download. Null, empty and non-string
                // parameters do nothing.
                if (param == null) return; 
                if (param is string url)
                {
                    if (!string.IsNullOrEmpty(url))
                    {
                        await DownloadFile(url);

                        Utils.SendDataToAmplitude("DocumentsDetailPage_Download_Click");
                    }
                }
            }); 

            await base.Init();
        }

        private async Task GetDocuments()
        {
            try
            {
                // Connectivity is checked only while nothing is loaded yet. If a list already
                // exists, the fetch goes ahead offline, and any failure lands in the catch below.
                if (DocumentsList == null || DocumentsList.Count == 0)
                {
                    if (!CrossConnectivity.Current.IsConnected)
                    {
                        await DisplayAlert(AppResources.NoInternet, AppResources.InternetConnectionErrorMsg, AppResources.OkButton);
                        return;
                    }
                }

                Loading = true;

                // The two service calls run one after the other, because the documents request
                // needs the organisation id returned by the first.
                var userSummary = await _userService.GetUserSummary(CaptureSettings.Instance.LoggedInUser.UserId);
                organisationId = userSummary.OrganisationId;

                // A null result is treated as an empty list, so the mapping does not fail and
                // HasNoDocuments becomes true.
                var documents = await _documentsService.GetDocuments(organisationId) ?? new List<Shared.ReadModels.DocumentSummary>();
                var tempDocuments = MapDocuments(documents);
                // Assigning a new collection, rather than filling the old one, is what raises the
                // DocumentsList and HasNoDocuments notifications.
                DocumentsList = new ObservableCollection<Document>(tempDocuments);

                Loading = false;
            }
            catch (Exception ex)
            {
                // A failure in either service call or in the mapping clears Loading and shows the
                // exception message. DocumentsList keeps its previous contents.
                Loading = false;
                await DisplayAlert(ex.Message);
            }
        }

        /// <summary>
        /// Copies id, date, title and description for each summary. The attachment URL and file
        /// name are set only when an artifact exists and otherwise keep their defaults. An empty
        /// input gives an empty list.
        /// </summary>
        private List<Document> MapDocuments(
            List<Shared.ReadModels.DocumentSummary> documents)
        {
            List<Document> documentsList = new List<Document>();
            foreach (var item in documents)
            {
                var document = new Document
                {
                    Id = item.Id,
                    DateCreated = item.DateCreated,
                    Title = item.Title,
                    Description = item.Description
                };

                if (item.Artifact != null)
                {
                    document.ArtifactUrl = item.Artifact.Url;
                    document.ArtifactFileName = Utils.GetFileNameFromPathOrUrl(item.Artifact.Url);
                }

                // A visibility value outside these four cases leaves VisibilityText at its
                // default. The labels are fixed English strings, not resource lookups.
                switch (item.Visibility)
                {
                    case DocumentVisibility.Private:
                        document.VisibilityText = "Private";
                        break;
                    case DocumentVisibility.RestrictedInternal:
                        document.VisibilityText = "Restricted Internal";
                        break;
                    case DocumentVisibility.Internal:
                        document.VisibilityText = "Internal";
                        break;
                    case DocumentVisibility.Public:
                        document.VisibilityText = "Public";
                        break;
                }

                documentsList.Add(document);
            }

            return documentsList;
        }
        
        private async Task OpenDetail(Document document)
        {
            // The detail page model is built from the mapped Document, not from the raw summary.
            await this.SafeNavigate<DocumentDetailModel>(new DocumentDetailModel(document));
        }

        /// <summary>
        /// If the download throws, Loading is reset and the error message is shown.
        /// </summary>
        private async Task DownloadFile(string url)
        {
            // Set before the try so that the finally always resets it, whether the download
            // succeeds or fails.
            Loading = true;
            try
            {
                await _fileDownloader.DownloadFile(url);
            }
            catch (Exception ex)
            {
                await DisplayAlert(ex.Message);
            }
            finally
            {
                Loading = false;
            }
        }
    }
}
