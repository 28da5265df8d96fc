/*
 * Shows the progress of a data sync in three parts (targets, groups and members) on a page with no
 * navigation bar. Static events on DataUtils drive the page: each start event makes that part's
 * label visible, and each end event appends "Done" to the label's text. Every handler makes its
 * change through Device.BeginInvokeOnMainThread, so the label updates run on the UI thread.
 */
using System;

using WELVOTO.Mobile.Core.Utils;

using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;
using AsNum.XFControls;

namespace Capture.Mobile.Views.LoggedOutViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SyncData : CaptureBasePage<SyncDataModel>
    {
        public SyncData()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
            // The handlers are attached after InitializeComponent, so the label fields already
            // exist when any handler runs.
            DataUtils.TargetDataSyncEnd += DataUtils_TargetDataSyncEnd;
            DataUtils.GroupDataSyncEnd += DataUtils_GroupDataSyncEnd;
            DataUtils.MemberDataSyncEnd += DataUtils_MemberDataSyncEnd;
            DataUtils.TargetDataSyncStart += DataUtils_TargetDataSyncStart;
            DataUtils.GroupDataSyncStart += DataUtils_GroupDataSyncStart;
            DataUtils.MemberDataSyncStart += DataUtils_MemberDataSyncStart;
        }

        private void DataUtils_MemberDataSyncEnd(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Appending keeps the label's text from the XAML and adds "Done" after it, so a
                // second end event would add "Done" again.
                lblMemberLabel.Text += "Done";
            });
        }

        private void DataUtils_GroupDataSyncEnd(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                lblGroupLabel.Text += "Done";
            });
        }

        private void DataUtils_TargetDataSyncEnd(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                lblTargetLabel.Text += "Done";
            });
        }

        
        /// <summary>
        /// Start handlers only reveal the label, and the matching end handler adds the completion
        /// text.
        /// </summary>
        private void DataUtils_MemberDataSyncStart(object sStarter, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                lblMemberLabel.IsVisible = true;
            });
        }

        private void DataUtils_GroupDataSyncStart(object sStarter, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                lblGroupLabel.IsVisible = true;
            });
        }

        private void DataUtils_TargetDataSyncStart(object sStarter, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                lblTargetLabel.IsVisible = true;
            });
        }
    }
}
