/*
 * Builds the full-screen viewer's artifact list, rotated so that the chosen artifact comes first,
 * and gives each video a play command that depends on the platform. The constructor copies the
 * caller's collection from the selected item to the end, wraps around to the start, and then
 * resets Position to 0 so the viewer opens on the selection. On iOS, playing a video sends a
 * message carrying its URL. On other platforms it pushes a modal media player page. The back
 * command removes this page type from the cache before signalling the page.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Common;
using Xamvvm;
using Xamarin.Forms;
using Plugin.Media;
using Plugin.FilePicker;
using Plugin.DownloadManager;
using Plugin.DownloadManager.Abstractions;
using Plugin.MediaManager;
using Plugin.DeviceInfo;
using Capture.Mobile.Resx;
using System.Windows.Input;
using Plugin.MediaManager.Abstractions.Enums;

namespace Capture.Mobile.Views
{
    public class FullScreenModel : CaptureBasePageModel
    {
        public ObservableCollection<Artifact> Artifacts { get; } = new ObservableCollection<Artifact>();

        int _position;
        public int Position
        {
            set
            {
                // Returning early here means no change notification is raised when the value is
                // unchanged.
                if (_position == value)
                    return;
                _position = value;
                OnPropertyChanged(nameof(Position));
            }
            get { return _position; }
        }

        public ImageSource VideoThumbnail { get; } = ResourceImage.VideoThumbnail;

        public FullScreenModel(Guid artifactId, ObservableCollection<Artifact> artifacts = null)
        {
            // With a null collection, Artifacts stays empty and no play commands are set.
            if (artifacts != null)
            {
                Position = 0;
                var selected = artifacts.FirstOrDefault(a => a.Id == artifactId);
                // If no artifact matches the id, Position stays 0 and the original order is kept.
                if (selected != null)
                    Position = artifacts.IndexOf(selected);
                // For example, with five artifacts and the selection at index 2, this copies 2, 3
                // and 4, and the next loop appends 0 and 1.
                for (int i = Position; i < artifacts.Count; i++)
                {
                    Artifacts.Add(artifacts[i]);
                }
                for (int i = 0; i < Position; i++)
                {
                    Artifacts.Add(artifacts[i]); 
                }
                Position = 0;

                foreach (var artifact in Artifacts)
                {
                    if (artifact.FileType == FileType.Video)
                    {

                        if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS)
                        {
                            // The command's parameter is not used, so only the artifact URL is
                            // sent.
                            artifact.PlayVideoCommand = new Command<MediaPlayerViewModel>((val) =>
                            {
                                MessagingCenter.Send(this, AppResources.ShowVideoPlayer, artifact.Url);
                            });
                        }
                        else
                        {
                            artifact.PlayVideoCommand = new Command(async () =>
                            {
                                var model = new MediaPlayerViewModel() { FileLocation = artifact.Url, FileType = Plugin.MediaManager.Abstractions.Enums.MediaFileType.Video };
                                var page = this.GetPageFromCache<MediaPlayerViewModel>(model);

                                await XamvvmCore.CurrentFactory.PushModalPageAsync<FullScreenModel, MediaPlayerViewModel>(this.GetCurrentPage(), page, true);
                            });
                        }
                    }
                }

            }

            BackCommand = new BaseCommand((param) =>
            {
                this.RemovePageTypeFromCache();
                ((FullScreen)this.GetCurrentPage()).SendBackButtonPressed();
            });

            this.OnIOS = CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.iOS;
                
        }

        public ICommand BackCommand { get; }

        public bool OnIOS { get; }

        internal override void OnNavigateAway()
        {
            Utils.DisableRotation();
            base.OnNavigateAway();
        }
    }
}
