/*
 * Turns a stored media location into a playable URL and reports the result to the page through
 * events. Init runs the base setup and then InitialiseVideo, which escapes FileLocation, gives it
 * a scheme, stores it in Video and raises ModelReady. For web addresses with no connection, it
 * first asks the page to show an alert. Leaving the page disables rotation and stops playback.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Capture.Mobile.Common;
using Capture.Mobile.Resx;

using Plugin.Connectivity;
using Plugin.DownloadManager;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions;

using Plugin.MediaManager.Abstractions.Enums;

using Xamvvm;


namespace Capture.Mobile.Views
{
    /// <summary>
    /// Bindable state for the player page. Every setter skips values equal to the current one
    /// (ordinal comparison for strings), so PropertyChanged fires only on real changes.
    /// </summary>
    public class MediaPlayerViewModel : CaptureBasePageModel
    {
        private MediaFileType fileType;
        private string fileLocation;
        private string video;
        private string status;
        private double progress;
        private string position;
        private string duration;

        public MediaFileType FileType
        {
            get { return fileType; }
            set
            {
                if (fileType == value)
                    return;

                fileType = value;
                OnPropertyChanged();
            }
        }

        public string FileLocation
        {
            get { return fileLocation; }
            set
            {
                if (string.Equals(fileLocation, value, StringComparison.Ordinal))
                    return;

                fileLocation = value;
                OnPropertyChanged();
            }
        }

        public string Video
        {
            get { return video; }
            set
            {
                if (string.Equals(video, value, StringComparison.Ordinal))
                    return;

                video = value;
                OnPropertyChanged();
            }
        }

        public string Status
        {
            get { return status; }
            set
            {
                if (string.Equals(status, value, StringComparison.Ordinal))
                    return;

                status = value;
                OnPropertyChanged();
            }
        }

        public double Progress
        {
            get { return progress; }
            set
            {
                if (progress == value)
                    return;

                progress = value;
                OnPropertyChanged();
            }
        }

        public string Position
        {
            get { return position; }
            set
            {
                if (string.Equals(position, value, StringComparison.Ordinal))
                    return;

                position = value;
                OnPropertyChanged();
            }
        }

        public string Duration
        {
            get { return duration; }
            set
            {
                if (string.Equals(duration, value, StringComparison.Ordinal))
                    return;

                duration = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// FileLocation must be set before this runs, because Uri.EscapeUriString throws on a null
        /// string.
        /// </summary>
        internal override async Task Init()
        {
            await base.Init();
            InitialiseVideo();
        }
        #region Event Handlers

        public event EventHandler<string> ModelReady;
        public event EventHandler<string> DisplayAlertRequest;

        #endregion

        #region Methods

        public void InitialiseVideo()
        {
            // Clearing Video first makes the next assignment a real change, so listeners are
            // notified even when the new URL equals the previous one.
            Video = null;

            Video = Uri.EscapeUriString(FileLocation);

            // Anything starting with http, including https, is treated as remote. Any other value
            // without a file prefix is treated as a local path.
            if (!Video.StartsWith("http"))
            {
                if (!Video.StartsWith("file"))
                {
                    Video = $"file://{Video}";
                }
            }
            else
            {
                // With no connection, the alert is requested and this page type is removed from
                // the page cache, yet ModelReady below is still raised with the URL.
                if (!CrossConnectivity.Current.IsConnected)
                {
                    DisplayAlertRequest?.Invoke(this, AppResources.NoInternetErrorMessage);
                    this.RemovePageTypeFromCache<MediaPlayerViewModel>();
                }

            }

            ModelReady?.Invoke(this, Video);
        }


        #endregion
        /// <summary>
        /// Rotation is disabled and playback stopped before the base navigation handling runs.
        /// </summary>
        internal override void OnNavigateAway()
        {
            Utils.DisableRotation();

            //Player Should stop Playing
            CrossMediaManager.Current.Stop();

            base.OnNavigateAway();

        }
    }
}
