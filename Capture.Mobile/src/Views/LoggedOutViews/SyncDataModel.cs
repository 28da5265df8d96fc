/*
 * Drives a splash screen that shows progress while organisation data loads. The constructor
 * subscribes to four static DataUtils sync-start events, and each event switches on one visibility
 * flag so the bound view can show that stage's indicator. Init then awaits DataUtils.LoadOrgData.
 * If the load fails, it shows an alert and pops this page. If it succeeds, it makes
 * LoggedInAppModel the new navigation root and then runs the base Init. This class only ever sets
 * the flags to true.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Capture.Mobile.Extensions;
using Capture.Mobile.Resx;
using Capture.Mobile.ViewModels;
using WELVOTO.Mobile.Models;
using Xamvvm;

namespace Capture.Mobile.Views.LoggedOutViews
{
    public class SyncDataModel : SplashPageModelBase
    {
        bool loadingGroupsVisible;
        public bool LoadingGroupsVisible
        {
            get { return loadingGroupsVisible; }
            private set
            {
                // The equality guard means a repeated start event for the same stage raises
                // PropertyChanged only once.
                if (loadingGroupsVisible == value)
                    return;
                loadingGroupsVisible = value;
                OnPropertyChanged();
            }
        }

        bool loadingTargetsVisible;
        public bool LoadingTargetsVisible
        {
            get { return loadingTargetsVisible; }
            private set
            {
                if (loadingTargetsVisible == value)
                    return;
                loadingTargetsVisible = value;
                OnPropertyChanged();
            }
        }

        bool loadingMembersVisible;
        public bool LoadingMembersVisible
        {
            get { return loadingMembersVisible; }
            private set
            {
                if (loadingMembersVisible == value)
                    return;
                loadingMembersVisible = value;
                OnPropertyChanged();
            }
        }

        bool loadingPostsVisible;
        public bool LoadingPostsVisible
        {
            get { return loadingPostsVisible; }
            private set
            {
                if (loadingPostsVisible == value)
                    return;
                loadingPostsVisible = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Subscribing here, before Init starts the load, lets the flags respond to stage events
        /// raised while that load is awaited.
        /// </summary>
        public SyncDataModel()
        {
            DataUtils.GroupDataSyncStart += DataUtils_GroupDataSyncStart;
            DataUtils.MemberDataSyncStart += DataUtils_MemberDataSyncStart;
            DataUtils.PostDataSyncStart += DataUtils_PostDataSyncStart;
            DataUtils.TargetDataSyncStart += DataUtils_TargetDataSyncStart;
        }

        void DataUtils_TargetDataSyncStart(object sender, EventArgs e)
        {
            LoadingTargetsVisible = true;
        }

        void DataUtils_PostDataSyncStart(object sender, EventArgs e)
        {
            LoadingPostsVisible = true;
        }

        void DataUtils_MemberDataSyncStart(object sender, EventArgs e)
        {
            LoadingMembersVisible = true;
        }

        void DataUtils_GroupDataSyncStart(object sender, EventArgs e)
        {
            LoadingGroupsVisible = true;
        }

        /// <summary>
        /// On failure the early return skips both the root change and base.Init, so the base
        /// initialisation runs only after a successful load.
        /// </summary>
        internal override async Task Init()
        {
            var result = await DataUtils.LoadOrgData();
            if (result == false)
            {
                await DisplayAlert(AppResources.Loding, "Could not load curricula. Make sure your device is connected to the internet.", AppResources.OkButton);
                await this.PopPageAsync();
                return;
            }
            else
                await Task.Delay(100);

            await this.SetNewRoot<LoggedInAppModel>();

            await base.Init();
        }
    }
}
