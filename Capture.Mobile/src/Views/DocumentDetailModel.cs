/*
 * Page model for one document: it holds the document, a Loading flag for busy UI, and a command
 * that downloads an attachment by URL. The constructor sets the document and creates the
 * downloader. Init must run before the command exists, because DownloadAttachment stays null until
 * then. Each command run downloads the file, then sends an analytics event only if the download
 * did not throw.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Xamvvm;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Common;

namespace Capture.Mobile.Views
{
    public class DocumentDetailModel : CaptureBasePageModel
    {
        private readonly IFileDownloader _fileDownloader; 
        private Document selectedDocument;

        public Document SelectedDocument
        {
            get => selectedDocument;
            private set
            {
                // Equal values return early, so bindings get no change notification when nothing
                // changed.
                if (Equals(selectedDocument, value))
                    return;

                selectedDocument = value;                
                OnPropertyChanged(nameof(SelectedDocument));
            }
        }

        private ICommand downloadAttachment;

        public ICommand DownloadAttachment
        {
            get => downloadAttachment; 
            private set
            {
                if (Equals(downloadAttachment, value))
                    return;

                downloadAttachment = value;
                OnPropertyChanged(nameof(DownloadAttachment));
            }   
        }

        private bool loading;

        public bool Loading
        {
            get => loading;
            private set
            {
                if (loading == value)
                    return;

                loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        #region [LifeCycle]
        public DocumentDetailModel(Document document)
        {
            SelectedDocument = document;                      
            _fileDownloader = new FileDownloader();
        }

        internal override async Task Init()
        {
            // The command is built here and not in the constructor, so bindings read null until
            // Init has run.
            DownloadAttachment = new BaseCommand(async (param) =>
            {
                // A null, non-string or empty parameter makes the command do nothing.
                if(param is string url && !string.IsNullOrEmpty(url))
                {
                    try
                    {
                        await DownloadFile(url);
                        // This line is reached only when DownloadFile completes without throwing.
                        Utils.SendDataToAmplitude("DocumentsDetailPage_Open_Click");
                    }
                    catch (Exception)
                    {
                    }
                }                
            });

            // The command is assigned before base initialization runs.
            await base.Init();
        }
        #endregion

        #region [Private Methods]    

        /// <summary>
        /// Loading stays true until the download completes or fails; it is reset to false in both cases.
        /// </summary>
        private async Task DownloadFile(string url)
        {
            Loading = true;
            try
            {
                await _fileDownloader.DownloadFile(url);
            }
            finally
            {
                Loading = false;
            }
        }
        #endregion
    }
}
