/*
 * Shows a menu of photo book navigation tiles: the page only loads its compiled XAML, and the
 * paired view model supplies the tiles, an icon and a loading flag for binding. Init fills the
 * tiles only when the current settings list the PhotoBook role. Each tile's command opens either
 * the photo book list or the orders view through SafeNavigate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Capture.Mobile.Common;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Views.PhotoBook;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using AsNum.XFControls;
using Version.Plugin;
using WELVOTO.Mobile.Models;
using SkiaSharp;
using Xamvvm;

namespace Capture.Mobile.Views.PhotoBook
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PhotoBookMenu : CaptureBasePage<PhotoBookMenuModel>
    {
        public PhotoBookMenu()
        {
            InitializeComponent();
        }

        
    }

    public class PhotoBookMenuModel : CaptureBasePageModel
    {
        bool loading;
        /// <summary>
        /// Change notification fires only when the value actually differs, so re-setting the same
        /// state causes no rebinding.
        /// </summary>
        public bool Loading
        {
            get { return this.loading; }
            set
            {
                if (this.loading == value)
                    return;

                this.loading = value;
                OnPropertyChanged("Loading");
            }
        }

        #region Icon

        ImageSource _Icon;

        public ImageSource Icon
        {
            get { return this._Icon; }
            set
            {
                if (object.Equals(this._Icon, value))
                    return;

                this._Icon = value;
                OnPropertyChanged("Icon");
            }
        }

        #endregion

        #region NavigationItems

        ObservableCollection<NavigationItem> _NavigationItems;

        public ObservableCollection<NavigationItem> NavigationItems
        {
            get { return this._NavigationItems; }
            set
            {
                if (object.Equals(this._NavigationItems, value))
                    return;

                this._NavigationItems = value;
                OnPropertyChanged("NavigationItems");
            }
        }

        #endregion

        public PhotoBookMenuModel() : base()
        {
            // Starting with an empty collection keeps the binding non-null when Init adds no
            // tiles, for example for users without the PhotoBook role.
            this.NavigationItems = new ObservableCollection<NavigationItem>();
        }

        internal override async Task Init()
        {
            Loading = true;
          
          // The null check matters because calling Contains on a null Roles would throw; without
          // the role, NavigationItems keeps its empty collection.
          if(CaptureSettings.Instance.Roles != null && CaptureSettings.Instance.Roles.Contains(OrganisationRole.PhotoBook))
          {

            var list = new List<NavigationItem>(){

            new NavigationItem
            {
                BackgroundColour = "#0197FF",
                Label = "PhotoBook(s)",
                Icon = ResourceImage.PhotoBookIcon,
                NavigationCommand = new Command(async param => {
                  await SafeNavigate(new PhotoBooksListModel());
                }),
            },

            new NavigationItem
            {
                BackgroundColour = "#0197FF",
                Label = "View Orders",
                Icon = ResourceImage.ViewOrdersIcon,
                NavigationCommand = new Command(async param => {
                  await SafeNavigate(new ViewPhotoBookOrdersModel());
                }),
            },
            
          };

          // Assigning a new collection raises one NavigationItems change, so the bound view
          // reloads all tiles at once.
          NavigationItems = new ObservableCollection<NavigationItem>(list);

         }
          Loading = false;
          // The base Init runs only after the tiles are built and Loading is cleared.
          await base.Init();
        }


    }

}
