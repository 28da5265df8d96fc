/*
 * Handles the swipe and selection events behind an attendance page that shows two Syncfusion lists
 * of members. A swipe can start only on members who are not yet present, and once a swipe ends
 * that member becomes the page model's selected item. Choosing a reason in either list then closes
 * that list's open swipe.
 */
using System;
using System.Linq.Expressions;
using Capture.Mobile.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamvvm;
using Syncfusion.ListView.XForms;
using SwipeEndedEventArgs = Syncfusion.ListView.XForms.SwipeEndedEventArgs;
using SwipeStartedEventArgs = Syncfusion.ListView.XForms.SwipeStartedEventArgs;

namespace Capture.Mobile.Views.Attendance
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttendancePage : CaptureBasePage<AttendancePageModel>
    {
        public AttendancePage()
        {
            InitializeComponent();
        }

        void OtherChildrenReasonSelected(object sender, System.EventArgs e)
        {
            // Closes the open swipe once a reason is picked, so the row returns to its resting
            // state.
            OtherChildrenListView.ResetSwipe(false);
        }

        void KeyChildrenReasonSelected(object sender, System.EventArgs e)
        {
            KeyChildrenListView.ResetSwipe(false);
        }

        void ItemSwipped(object sender, SwipeEndedEventArgs e)
        {
            var selectedItem = e.ItemData as MemberSummaryModified;
            // Items that are not MemberSummaryModified become null here, which clears
            // ItemSelected.
            this.GetPageModel().ItemSelected = selectedItem;
        }

        void ItemSwipeStarted(object sender, SwipeStartedEventArgs e)
        {
            var selectedItem = e.ItemData as MemberSummaryModified;
            // A null item counts as not present, so only rows for members already present are
            // blocked from swiping.
            if (selectedItem != null? selectedItem.IsPresent : false)
            {
                e.Cancel = true;
            }
        }
    }
}
