/*
 * Lets the user attach photos and videos to one post and shows the post's current artifacts as a
 * list of sized display items. The constructor fixes the display size. Init loads the post from
 * the app state's post store, fills the list once, subscribes to that post's store events and
 * builds the four capture and pick actions. Each capture or pick method saves the media, makes a
 * thumbnail and dispatches ArtifactAdded. The list then grows through the store subscription
 * rather than directly. Deleting removes the local files and the list entry, then dispatches
 * ArtifactRemoved. The store and post fields are set only in Init, so Init has to run before any
 * action or delete command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.State.Posts;
using Capture.Mobile.State.Posts.Events;
using Capture.Mobile.ViewModels;
using Capture.Mobile.ViewModels.Extensions;
using WELVOTO.Mobile.Core;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.Enums;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Models;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Utils;
using Plugin.DeviceInfo;
using Plugin.Media;
using Xamarin.Forms;
using PhotoSize = Plugin.Media.Abstractions.PhotoSize;
using ArtifactSummary = Capture.Mobile.Shared.ReadModels.ArtifactSummary;

namespace Capture.Mobile.Views.CreateObservationViews
{
    public class ArtifactUploadPageModel : CaptureBasePageModel
    {
        /// <summary>
        /// Id of the post being edited; used for the store lookup, the subscription filter, the
        /// camera directory in TakePhoto and every dispatched event.
        /// </summary>
        private readonly Guid _postId;

        /// <summary>
        /// Assigned from App.State.Posts in Init and null before that; AddArtifact and
        /// DeleteArtifact dispatch through it.
        /// </summary>
        PostDetailStore _postsStore;

        /// <summary>
        /// Latest view model of the post, replaced in Init and whenever a store event carries a
        /// PostDetailWithUploadInfo; AddArtifact checks its Artifacts for a duplicate local path.
        /// </summary>
        Post _post;

        private readonly IImageHelper _imageHelper;

        #region Properties
        /// <summary>
        /// Reassigned to the same resource in the constructor, which a getter-only auto-property
        /// allows.
        /// </summary>
        public ImageSource VideoThumbnail { get; } = ResourceImage.VideoThumbnail;

        ObservableCollection<ActionItem> _actionItems;
        public ObservableCollection<ActionItem> ActionItems
        {
            get => _actionItems;
            private set
            {
                if (Equals(_actionItems, value))
                    return;

                _actionItems = value;
                OnPropertyChanged(nameof(ActionItems));
            }
        }

        /// <summary>
        /// Usable width in scaled units minus a 10-unit margin, fixed in the constructor and used
        /// as the default item width in ConvertToImageData.
        /// </summary>
        public double DisplayWidth { get; }

        /// <summary>
        /// Just under half of the usable height, fixed in the constructor; ConvertToImageData never
        /// makes an item taller than this.
        /// </summary>
        public double DisplayHeight { get; }

        private ObservableCollection<ImageData> _artifactUploadItems;
        public ObservableCollection<ImageData> ArtifactUploadItems
        {
            get => _artifactUploadItems;
            private set
            {
                if (Equals(_artifactUploadItems, value))
                    return;

                _artifactUploadItems = value;
                OnPropertyChanged(nameof(ArtifactUploadItems));
            }
        }

        /// <summary>
        /// AddArtifact and DeleteArtifact change the backing field _position directly, so those
        /// changes raise no PropertyChanged for Position.
        /// </summary>
        int _position;
        public int Position
        {
            get => _position;
            set
            {
                if (_position == value)
                    return;

                _position = value;
                OnPropertyChanged();
            }
        }

        bool _loading;
        /// <summary>
        /// Declared with new, so it hides the base member; code that reads Loading through the base
        /// type sees the base property, not this one.
        /// </summary>
        public new bool Loading
        {
            get => _loading;
            set
            {
                if (_loading == value)
                    return;

                _loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }
        #endregion

        /// <summary>
        /// Clears Loading so a busy state started by an unfinished action does not carry over after
        /// leaving the page.
        /// </summary>
        internal override void OnNavigateAway()
        {
            Utils.DisableRotation();

            Loading = false;
            base.OnNavigateAway();
        }

        /// <summary>
        /// Runs in this order: load the post, fill the list, subscribe to store events, build the
        /// action items, then call base Init last.
        /// </summary>
        internal override async Task Init()
        {
            if (App.Current is App app)
            {
                var state = App.State;
                if (state != null)
                {
                    _postsStore = state.Posts;
                    // The read model for this post is taken from the store and converted to a Post
                    // view model.
                    var postDetail = _postsStore.GetItem(_postId);
                    Loading = true;

                    _post = await postDetail.PostDetailReadModelToPostViewModel();

                    // The constructor always creates an empty list, so the first Init fills it; a
                    // later Init that finds items already present leaves them unchanged.
                    if (ArtifactUploadItems?.Count == 0)
                    {
                        if (_post?.Artifacts != null)
                        {
                            ArtifactUploadItems = new ObservableCollection<ImageData>(_post.Artifacts.Select(ConvertToImageData));
                        }
                    }
                    Loading = false;
                }
            }

            // Item1 of each tuple is the post read model and Item2 is the event that changed it;
            // only events for this post's id arrive here.
            _postsStore.ObserveWhereWithEvents(x => x.Id == _postId)
                .Subscribe(async t =>
                {
                    try
                    {
                        var @event = t.Item2;

                        // Upload progress and pending-operation events change nothing that this
                        // list shows, so they are ignored to avoid rebuilding on every progress
                        // tick.
                        if (@event is UploadProgressed
                            || @event is PendingOperationCompleted
                            || @event is PendingOperationStarted)
                            return;

                        Loading = true;

                        // If the read model is not a PostDetailWithUploadInfo, _post keeps its
                        // earlier value and the comparison below runs against that value.
                        var postDetailWithUploadInfo = t.Item1 as PostDetailWithUploadInfo;

                        if (postDetailWithUploadInfo != null)
                        {
                            _post = await postDetailWithUploadInfo.PostDetailReadModelToPostViewModel();
                        }
                        Loading = false;

                        if (_post?.Artifacts != null)
                        {
                            var lstImageData = new List<ImageData>();
                            var update = false;
                            // The list is rebuilt from all of _post.Artifacts only when some
                            // artifact id is missing from the current items. For example, items
                            // {A,B} and artifacts {A,B,C} trigger a rebuild because of C.
                            // Artifacts {A} alone trigger nothing, so removals must go through
                            // DeleteArtifact.
                            _post.Artifacts?.Where(a => a != null)
                                .ForEach(a =>
                                {
                                    if (ArtifactUploadItems.All(i => i.Artifact.Id != a.Id))
                                    {
                                        Loading = true;
                                        update = true;
                                        lstImageData = _post.Artifacts.Select(ConvertToImageData).ToList();
                                    }
                                });

                            if (update)
                            {
                                ArtifactUploadItems = new ObservableCollection<ImageData>(lstImageData);
                                Loading = false;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                });

            // Labels use size 16 by default and 10 on Android phones.
            var textFontSize = 16;

            if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android 
                && CrossDeviceInfo.Current.Idiom == Plugin.DeviceInfo.Abstractions.Idiom.Phone)
            {
                textFontSize = 10;
            }

            // Each item wraps one of the capture or pick methods in a Command; the four methods
            // only queue their work on the main thread and return.
            ActionItems = new ObservableCollection<ActionItem>
            {
                new ActionItem
                {
                    Image = ResourceImage.Camera,
                    Label = "Take Photo",
                    Command = new Command(async () =>
                    {
                        await TakePhoto();
                    }),
                    TargetType = typeof(ArtifactUpload),
                    FontSizeOverride = textFontSize
                },
                 new ActionItem
                {
                    Image = ResourceImage.VideoCamera,
                    Label = "Take Video",
                    Command = new Command(async () =>
                    {
                        await TakeVideo();
                    }),
                    TargetType = typeof(ArtifactUpload),
                    FontSizeOverride = textFontSize
                },
                 new ActionItem
                {
                    Image = ResourceImage.CameraGallery,
                    Label = "Pick Photo from Gallery",
                    FontSizeOverride = textFontSize,
                    Command = new Command(async () =>
                    {
                         await PickPhoto();
                    }),
                    TargetType = typeof(ArtifactUpload)
                },
                new ActionItem
                {
                    Image = ResourceImage.VideoGallery,
                    Label = "Pick Video from Gallery",
                    Command = new Command(async () =>
                    {
                        await PickVideo();
                    }),
                    TargetType = typeof(ArtifactUpload),
                    FontSizeOverride = textFontSize
                }
            };

            await base.Init();
        }

        /// <summary>
        /// Reads the main page's size, so MainPage must already exist and have been laid out. For
        /// example, width 400, height 800 and scale 1 give DisplayWidth 390 and DisplayHeight (800
        /// - 10) * 0.48 = 379.2.
        /// </summary>
        public ArtifactUploadPageModel(Guid postId)
        {
            _postId = postId;

            _imageHelper = DependencyService.Get<IImageHelper>();
            ArtifactUploadItems = new ObservableCollection<ImageData>();

            var displayWidth = Xamarin.Forms.Application.Current.MainPage.Width;
            var displayHeight = Xamarin.Forms.Application.Current.MainPage.Height;
            var displayScale = Xamarin.Forms.Application.Current.MainPage.Scale;

            DisplayWidth = (displayWidth / displayScale) - 10;
            DisplayHeight = ((displayHeight / displayScale) - 10) * 0.48;

            VideoThumbnail = ResourceImage.VideoThumbnail;
        }

        /// <summary>
        /// Sizes an artifact for display. The default is the full DisplayWidth by DisplayHeight. A
        /// thumbnail with a known non-zero size narrows this: if the thumbnail is taller than
        /// DisplayHeight, the height is capped there and the width follows the aspect ratio;
        /// otherwise the width stays at DisplayWidth and the height follows the ratio. For example,
        /// a 1000x500 thumbnail with DisplayHeight 379.2 takes the capped branch.
        /// </summary>
        private ImageData ConvertToImageData(Artifact item)
        {
            var data = new ImageData();
            var width = DisplayWidth;
            var height = DisplayHeight;

            if (!string.IsNullOrEmpty(item.ThumbnailImage))
            {
                var size = _imageHelper.GetImageSize(item.ThumbnailImage, false);

                data.Artifact = item;

                if (!size.IsZero && size.Width > 0 && size.Height > 0)
                {
                    if (size.Height > DisplayHeight)
                    {
                        height = DisplayHeight;
                        width = Utils.GetRelativeWidth(height, size.Width, size.Height);
                    }
                    else
                    {
                        height = Utils.GetRelativeHeight(width, size.Width, size.Height);
                    }
                }
            }

            data.Bounds = new Rectangle(0, 0, width, height);

            // Only video items get a play command, and it also ignores a command parameter that is
            // null or not a video. Android sends a "ShowVideoPlayer" message with the URL; other
            // platforms navigate to a MediaPlayerViewModel. Both paths then log the click.
            if (item.FileType == FileType.Video)
            {
                data.PlayArtifactCommand = new Command<Artifact>(a =>
                {
                    if (a == null || a.FileType != FileType.Video)
                        return;

                    if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android)
                    {
                        Xamarin.Forms.MessagingCenter.Send(this, "ShowVideoPlayer", a.Url);
                    }
                    else 
                    {
                        var vm = new MediaPlayerViewModel
                        {
                            FileLocation = a.Url,
                            FileType = Plugin.MediaManager.Abstractions.Enums.MediaFileType.Video
                        };

                        GetNavigationCommand<MediaPlayerViewModel>(param => vm).Execute(vm);
                    }

                    Utils.SendDataToAmplitude("ArtifactUploadPage_PlayArtifact_Click");
                });

            }
            // Every item gets a delete command, whether it is a photo or a video.
            data.DeleteArtifactCommand = new Command<Artifact>(DeleteArtifact);

            return data;
        }

        /// <summary>
        /// Returns an empty string for an empty path. Otherwise it requests a small thumbnail,
        /// synchronously on Android and asynchronously elsewhere.
        /// </summary>
        private async Task<string> GetVideoThumbnailImage(string videoFilePath)
        {
            var thumbnailPath = string.Empty;

            if (!string.IsNullOrEmpty(videoFilePath))
            {
                if (CrossDeviceInfo.Current.Platform == Plugin.DeviceInfo.Abstractions.Platform.Android)
                {
                    thumbnailPath = _imageHelper.GetVideoThumbnail(videoFilePath, ImageSize.Small);
                }
                else
                {
                    thumbnailPath = await _imageHelper.GetVideoThumbnailAsync(videoFilePath, ImageSize.Small);
                }
            }

            return thumbnailPath;
        }

        /// <summary>
        /// Ignores a second add of the same local path. It builds an ArtifactSummary whose single
        /// reduced image is the thumbnail, advances _position and dispatches ArtifactAdded off the
        /// UI thread. The visible list picks up the new artifact only through the store
        /// subscription set up in Init.
        /// </summary>
        private async Task AddArtifact(Guid artifactId, FileType fileType, string localPath, string thumbnailLocalPath)
        {
            if (_post.Artifacts.Any(x => x.LocalPath == localPath))
                return;
           
            var artifact = new ArtifactSummary
            {
                Id = artifactId,
                FileType = fileType,
                Url = localPath,
                ReducedImages = new List<ReducedImageSummary>
                {
                    new ReducedImageSummary
                    {
                        Url = thumbnailLocalPath,
                        ImageType = ReducedImageType.Thumbnail
                    }
                }
            };

            _position++;

            await Task.Run(() =>
            {
                _postsStore.Dispatch<PostDetailStore>(new ArtifactAdded(_postId, artifact));
            });
        }

        /// <summary>
        /// An async void command handler that acts only on an artifact still in the list. It
        /// deletes the local media and thumbnail files when their paths are set, steps _position
        /// back without going below zero, and replaces the list without that id. It then dispatches
        /// ArtifactRemoved, since the subscription never removes items itself.
        /// </summary>
        async void DeleteArtifact(Artifact artifact)
        {
            if (ArtifactUploadItems.Any(x => x.Artifact.Id == artifact.Id))
            {
                Loading = true;

                if (!string.IsNullOrEmpty(artifact.LocalPath))
                {
                    var file = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(artifact.LocalPath);

                    if (file != null)
                    {
                        await file.DeleteAsync();
                    }
                }

                if (!string.IsNullOrEmpty(artifact.ThumbnailLocalPath))
                {
                    var file = await PCLStorage.FileSystem.Current.GetFileFromPathAsync(artifact.ThumbnailLocalPath);

                    if (file != null)
                    {
                        await file.DeleteAsync();
                    }
                }

                if (_position > 0)
                {
                    _position--;
                }

                ArtifactUploadItems = new ObservableCollection<ImageData>(ArtifactUploadItems.Where(x => x.Artifact.Id != artifact.Id).ToList());

                await Task.Run(() =>
                {
                    _postsStore.Dispatch<PostDetailStore>(new ArtifactRemoved(_postId, artifact.Id));
                });

                Utils.SendDataToAmplitude("ArtifactUploadPage_DeleteArtifact_Click");
                Loading = false;
            }
        }

        /// <summary>
        /// The returned Task completes once the picker work is queued on the main thread, not when
        /// picking ends; errors inside the queued work are shown as alerts.
        /// </summary>
        async Task PickVideo()
        {
            // Lets generate a new Artifact ID here
            var artifactId = Guid.NewGuid();

            if (!CrossMedia.Current.IsPickVideoSupported)
            {
                await DisplayErrorAlert(AppResources.VideoPermissionMsg);
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var file = await CrossMedia.Current.PickVideoAsync();

                    if (file == null)
                        return;

                    Loading = true;

                    // The picked file is copied to a path built from the artifact id, the post id
                    // and the original extension, and the picked copy is deleted, so the artifact
                    // owns its own file.
                    var extension = Path.GetExtension(file.Path);
                    var filePathToSave = Utils.GetArtifactFilePath(artifactId, _post.Id, extension);
                    await _imageHelper.SaveImage(file.Path, filePathToSave);
                    await _imageHelper.DeleteFile(file.Path);

                    var thumbnailPath = await GetVideoThumbnailImage(filePathToSave);

                    await AddArtifact(artifactId,
                                      FileType.Video,
                                      filePathToSave,
                                      thumbnailPath);

                    Loading = false;
                }
                catch (Exception ex)
                {
                    await DisplayExceptionAlert(ex);
                }
            });
        }

        /// <summary>
        /// Records straight into a folder named after the post id as &lt;artifactId&gt;.mp4, so no
        /// copy is needed. The outer try covers the capability checks; the inner one covers the
        /// recording, which runs later on the main thread.
        /// </summary>
        async Task TakeVideo()
        {
            // Lets generate a new Artifact ID here
            var artifactId = Guid.NewGuid();

            try
            {
                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakeVideoSupported)
                {
                    await DisplayErrorAlert(AppResources.NoCameraAvailable);
                    return;
                }

                var videoOptions = new Plugin.Media.Abstractions.StoreVideoOptions
                {
                    Directory = _post.Id.ToString(),
                    Name = $"{artifactId}.mp4"
                };

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var file = await CrossMedia.Current.TakeVideoAsync(videoOptions);

                        if (file == null)
                            return;

                        Loading = true;

                        var thumbnailPath = await GetVideoThumbnailImage(file.Path);

                        await AddArtifact(artifactId,
                                          FileType.Video,
                                          file.Path,
                                          thumbnailPath);

                        Loading = false;
                    }
                    catch (Exception ex)
                    {
                        await DisplayExceptionAlert(ex);
                    }
                });
            }
            catch (Exception ex)
            {
                await DisplayExceptionAlert(ex);
            }
        }

        /// <summary>
        /// Several photos can be picked at once; each gets its own artifact id and saved path. Each
        /// photo file also serves as its own thumbnail, which is why the path is passed twice.
        /// </summary>
        async Task PickPhoto()
        {
            if (!CrossMedia.Current.IsPickPhotoSupported)
            {
                await DisplayErrorAlert(AppResources.PhotoPermissionMsg);
                return;
            }

            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    var files = await CrossMedia.Current.PickPhotosAsync(new Plugin.Media.Abstractions.PickMediaOptions
                    {
                        PhotoSize = PhotoSize.Medium
                    });


                    if (files == null)
                        return;

                    Loading = true;

                    foreach (var file in files)
                    {
                        var artifactId = Guid.NewGuid();

                        var extension = Path.GetExtension(file.Path);
                        var filePathToSave = Utils.GetArtifactFilePath(artifactId, _post.Id, extension);
                        await _imageHelper.SaveImage(file.Path, filePathToSave);
                        await _imageHelper.DeleteFile(file.Path);

                        await AddArtifact(artifactId,
                                          FileType.Image,
                                          filePathToSave,
                                          filePathToSave);
                    }
                    Loading = false;
                }
                catch (Exception ex)
                {
                    await DisplayExceptionAlert(ex);
                }
            });
        }

        /// <summary>
        /// Stores a large JPEG named &lt;artifactId&gt;.jpg in a folder named after the post id,
        /// and uses the photo itself as its thumbnail.
        /// </summary>
        async Task TakePhoto()
        {
            var artifactId = Guid.NewGuid();

            try
            {
                if (!CrossMedia.Current.IsCameraAvailable ||
                    !CrossMedia.Current.IsTakePhotoSupported)
                {
                    await DisplayErrorAlert(AppResources.NoCameraAvailable);
                    return;
                }

                Device.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                        {
                            PhotoSize = PhotoSize.Large,
                            Directory = _postId.ToString(),
                            Name = artifactId + ".jpg"
                        });

                        if (file == null)
                            return;

                        Loading = true;

                        await AddArtifact(artifactId,
                                          FileType.Image,
                                          file.Path,
                                          file.Path);
                    }
                    catch (Exception ex)
                    {
                        await DisplayExceptionAlert(ex);
                    }
                });

            }
            catch (Exception ex)
            {
                await DisplayExceptionAlert(ex);
            }
        }

        /// <summary>
        /// Shows a message under the Attention title with a single OK button.
        /// </summary>
        async Task DisplayErrorAlert(string message)
        {
            await DisplayAlert(AppResources.Attention,
                     message,
                     AppResources.OkButton);
        }

        /// <summary>
        /// Shows the exception's message under the Oops title with a single OK button.
        /// </summary>
        async Task DisplayExceptionAlert(Exception ex)
        {
            await DisplayAlert(AppResources.Oops,
                    ex.Message,
                    AppResources.OkButton);
        }
    }
}
