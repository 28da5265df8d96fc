/*
 * Holds one attached media item for binding in Xamarin.Forms views, and raises PropertyChanged
 * only when a backing value actually changes. Each setter compares with the stored value first, so
 * assigning the same value again raises nothing. When the value does change, the setter notifies
 * the computed properties that read it, then notifies its own name. ThumbnailImage picks a string
 * source based on FileType. LoadedThumbnail builds an ImageSource from the thumbnail path or URL
 * whatever the type. Both are recomputed on every read and never stored.
 */
using Capture.Mobile.Common;
using Capture.Mobile.Shared.Enums;
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows.Input;
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels
{
    public class Artifact : INotifyPropertyChanged
    {
        private Guid _id;
        private string _url;
        private string _highQualityUrl;
        private string _localPath;
        private string _thumbnailLocalPath;
        private string _thumbnailUrl;
        private FileType _fileType;
        private ImageSource _thumbnailImageSource;
        private ICommand _playVideoCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Id
        {
            get => _id;
            set
            {
                if (_id == value)
                    return;

                _id = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Id)));
            }
        }

        public string Url
        {
            get => _url;
            set
            {
                // string.Equals treats null and empty as different, so changing null to an empty
                // string still raises both events.
                if (string.Equals(_url, value))
                    return;

                _url = value;
                // Url is the last fallback ThumbnailImage uses for images, so that binding is
                // refreshed along with Url.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ThumbnailImage)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Url)));
            }
        }

        public string HighQualityUrl
        {
            get => _highQualityUrl;
            set
            {
                if (string.Equals(_highQualityUrl, value))
                    return;

                _highQualityUrl = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(HighQualityUrl)));
            }
        }

        public string LocalPath
        {
            get => _localPath;
            set
            {
                if (string.Equals(_localPath, value))
                    return;

                _localPath = value;
                // LocalPath is the second choice ThumbnailImage uses for images.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ThumbnailImage)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LocalPath)));
            }
        }

        public string ThumbnailLocalPath
        {
            get => _thumbnailLocalPath;
            set
            {
                if (string.Equals(_thumbnailLocalPath, value))
                    return;

                _thumbnailLocalPath = value;
                // ThumbnailLocalPath feeds both computed properties: it is the first choice for
                // audio, video and document thumbnails, and the first choice for LoadedThumbnail.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ThumbnailImage)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LoadedThumbnail)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ThumbnailLocalPath)));
            }
        }

        public string ThumbnailUrl
        {
            get => _thumbnailUrl;
            set
            {
                if (string.Equals(_thumbnailUrl, value))
                    return;

                _thumbnailUrl = value;
                // ThumbnailUrl is the first choice for image thumbnails and the second choice for
                // LoadedThumbnail.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ThumbnailImage)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(LoadedThumbnail)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ThumbnailUrl)));
            }
        }

        public FileType FileType
        {
            get => _fileType;
            set
            {
                if (_fileType == value)
                    return;

                _fileType = value;
                // Changing the type changes which branch ThumbnailImage takes, so that binding
                // must read it again.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ThumbnailImage)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(FileType)));
            }
        }

        public string ThumbnailImage
        {
            get
            {
                // Images try ThumbnailUrl, then LocalPath, then Url, and return the first
                // non-empty one; ThumbnailLocalPath is not consulted here. For example,
                // ThumbnailUrl null and LocalPath "a.jpg" gives "a.jpg".
                if (FileType == FileType.Image)
                {
                    if (!string.IsNullOrEmpty(ThumbnailUrl))
                        return ThumbnailUrl;

                    if (!string.IsNullOrEmpty(LocalPath))
                        return LocalPath;

                    if (!string.IsNullOrEmpty(Url))
                        return Url;

                    return string.Empty;
                }

                // Audio, video and document items use ThumbnailLocalPath when it is set, and
                // otherwise a fixed bundled file name for each type; URLs play no part for these
                // types.
                if (FileType == FileType.Audio)
                {
                    if (!string.IsNullOrEmpty(ThumbnailLocalPath))
                        return ThumbnailLocalPath;

                    return "audio_thumbnail.png";
                }

                if (FileType == FileType.Video)
                {
                    if (!string.IsNullOrEmpty(ThumbnailLocalPath))
                        return ThumbnailLocalPath;

                    return "video_thumbnail.png";
                }

                if (FileType == FileType.Document)
                {
                    if (!string.IsNullOrEmpty(ThumbnailLocalPath))
                        return ThumbnailLocalPath;

                    return "document_thumbnail.png";
                }

                // Any FileType value other than the four handled above gives an empty string.
                return string.Empty;
            }
        }

        public ImageSource ThumbnailImageSource
        {
            get => _thumbnailImageSource;
            set
            {
                // This is object.Equals(a, b): two nulls count as equal, and otherwise the stored
                // ImageSource's own Equals decides.
                if (Equals(_thumbnailImageSource, value))
                    return;

                _thumbnailImageSource = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ThumbnailImageSource)));
            }
        }

        public ImageSource LoadedThumbnail
        {
            get
            {
	            // Order is local thumbnail file, then thumbnail URL, then the shared placeholder;
	            // with both empty it returns ResourceImage.PlaceholderImage. FileType is not
	            // consulted.
	            if (!string.IsNullOrEmpty(ThumbnailLocalPath))
		            return ImageSource.FromFile(ThumbnailLocalPath);

				if (!string.IsNullOrEmpty(ThumbnailUrl))
					return ImageSource.FromUri(new Uri(ThumbnailUrl));

	            return ResourceImage.PlaceholderImage;
			}
        }

        /// <summary>
        /// Excluded from data-contract serialization, so a deserialized artifact has no command
        /// until one is assigned.
        /// </summary>
        [IgnoreDataMember]
        public ICommand PlayVideoCommand
        {
            get => _playVideoCommand;
            set
            {
                if (Equals(_playVideoCommand, value))
                    return;

                _playVideoCommand = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PlayVideoCommand)));
            }
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // With no subscribers the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
