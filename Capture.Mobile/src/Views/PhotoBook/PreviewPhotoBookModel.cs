/*
 * Page model for the photo book preview. It turns the photo book's numbered preview artifacts into
 * page spreads, exposes them through ImagesList, and provides a back command. Init builds the
 * spreads when app state is available; if no artifacts exist it raises DisplayAlertRequest, which
 * the Preview page shows while it is visible. Pressing back removes this page type from the cache.
 * Navigating away disables rotation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Common.Models;
using Capture.Mobile.Resx;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.ViewModels;
using Xamarin.Forms;
using Xamvvm;
using ArtifactSummary = Capture.Mobile.Shared.ReadModels.ArtifactSummary;

namespace Capture.Mobile.Views.PhotoBook
{
    public class PreviewPhotoBookModel : Common.CaptureBasePageModel
    {
        private ICommand _backCommand;
        private ObservableCollection<PhotoBookPreviewImages> _imagesList;
        /// <summary>
        /// Set once in the constructor; Init's null check tolerates a null value here.
        /// </summary>
        private readonly PhotoBookDetails _photoBookDetails;

        public ICommand BackCommand
        {
            get => _backCommand;
            set
            {
                if (Equals(_backCommand, value))
                {
                    return;
                }
                _backCommand = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<PhotoBookPreviewImages> ImagesList
        {
            get => _imagesList;
            set
            {
                if (Equals(_imagesList, value))
                {
                    return;
                }
                _imagesList = value;
                OnPropertyChanged();
            }
        }

        public event EventHandler<string> DisplayAlertRequest;
        public PreviewPhotoBookModel(PhotoBookDetails photoBookDetails)
        {
            _photoBookDetails = photoBookDetails;
            ImagesList = new ObservableCollection<PhotoBookPreviewImages>();
        }

        internal override async Task Init()
        {
            // Spreads are built only when the running application is App and its State is set;
            // otherwise ImagesList stays empty and no alert is raised.
            if (Application.Current is App && App.State != null)
            {
                // With no preview images the page shows an alert; the back button still works.
                if (_photoBookDetails?.PreviewImageArtifacts != null && _photoBookDetails.PreviewImageArtifacts.Count > 0)
                {
                    var imagesList = GetPreviewImages(_photoBookDetails.PreviewImageArtifacts);
                    ImagesList = new ObservableCollection<PhotoBookPreviewImages>(imagesList);
                }
                else
                {
                    // ImagesList keeps the empty collection created in the constructor.
                    DisplayAlertRequest?.Invoke(this, AppResources.NoArtifacts);
                }
            }
            BackCommand = new BaseCommand(BackButtonPressed);
            await base.Init();
        }

        internal override void OnNavigateAway()
        {
            Utils.DisableRotation();
            base.OnNavigateAway();
        }

        /// <summary>
        /// Pairs consecutive artifacts into two-page spreads, with the first and last pages kept
        /// single; keys are read as one-based page numbers and compared with the list count. With
        /// keys 1 to 6, key 1 is alone, keys 2 and 3 share a spread, keys 4 and 5 share one, and
        /// key 6 is alone, giving four entries.
        /// </summary>
        private List<PhotoBookPreviewImages> GetPreviewImages(List<KeyValuePair<int, ArtifactSummary>> photoBookPreviewImages)
        {
            List<PhotoBookPreviewImages> images = new List<PhotoBookPreviewImages>();
            for (int i = 0; i < photoBookPreviewImages.Count; i++)
            {
                var image = photoBookPreviewImages[i];
                // A single page gets an empty string as its second URL, so every entry holds
                // exactly two URLs.
                if (image.Key == 1 || image.Key == photoBookPreviewImages.Count)
                {
                    images.Add(new PhotoBookPreviewImages
                    {
                        FirstOrLastPage = true,
                        ImageUrls = new List<string> { image.Value.Url, string.Empty }
                    });
                }
                else
                {
                    images.Add(new PhotoBookPreviewImages
                    {
                        FirstOrLastPage = false,
                        ImageUrls = new List<string> { image.Value.Url, photoBookPreviewImages[i + 1].Value.Url }
                    });
                    // Skips the artifact just used as the right-hand page of this spread.
                    i++;
                }
            }
            return images;
        }

        private void BackButtonPressed(object param)
        {
            // The cache entry is removed before the back press reaches the current Preview page,
            // so a later request for this page type is not served from the cache.
            this.RemovePageTypeFromCache<PreviewPhotoBookModel>();
            ((Preview)this.GetCurrentPage<PreviewPhotoBookModel>()).SendBackButtonPressed();
        }
    }
}
