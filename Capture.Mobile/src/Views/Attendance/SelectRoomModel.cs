/*
 * Page model that turns the app's group summaries into tappable navigation tiles, one per group,
 * each opening the attendance page for that group's name. Init rebuilds the tiles from
 * App.State.GroupSummaries and then runs the base Init.
 */
using Akavache;
using Capture.Mobile.Shared.Transport;
using Version.Plugin.Abstractions;
using Xamarin.Forms;
using Xamvvm;
using Capture.Mobile.Common;
using System.Linq;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.ViewModels;

namespace Capture.Mobile.Views.Attendance
{
    public class SelectRoomModel : CaptureBasePageModel
    {
        private ObservableCollection<NavigationItem> navigationItems;
        public ObservableCollection<NavigationItem> NavigationItems
        {
            get => navigationItems;
            set
            {
                if (Equals(navigationItems, value))
                {
                    return;
                }
                navigationItems = value;
                OnPropertyChanged(nameof(NavigationItems));
            }
        }

        private List<GroupSummary> groups;
        /// <summary>
        /// Private, yet it still raises PropertyChanged; it holds the copied summaries the tiles
        /// are built from.
        /// </summary>
        private List<GroupSummary> Groups
        {
            get => groups;
            set
            {
                if (Equals(groups, value))
                {
                    return;
                }
                groups = value;
                OnPropertyChanged(nameof(Groups));
            }
        }

        public SelectRoomModel()
        {

        }

        internal override async Task Init()
        {
            try
            {
                // A fresh collection is assigned on every Init, so repeated calls replace the
                // tiles rather than append to them; null or empty summaries leave it empty.
                NavigationItems = new ObservableCollection<NavigationItem>();
                if (App.State.GroupSummaries != null && App.State.GroupSummaries.Count > 0)
                {
                    // ToList makes a separate list, so later changes to App.State's collection do
                    // not affect the loop below.
                    Groups = App.State.GroupSummaries.ToList();
                    foreach (var item in Groups)
                    {
                        // The member text repeats the same count on both sides: 12 members gives
                        // "12 / 12".
                        NavigationItems.Add(new NavigationItem
                        {
                            BackgroundColour = "#0197ff",
                            Label = item.GroupName,
                            TotalMembers = item.Members.Count.ToString() + " / " + item.Members.Count.ToString(),
                            NavigationCommand = new Command(async (param) =>
                            {
                                // Each lambda captures its own per-iteration item, so each tile
                                // navigates with its own group's name.
                                await SafeNavigate(new AttendancePageModel(item.GroupName));
                            })
                        });
                    }
                }
            }
            catch (Exception e)
            {

            }

            // Runs whether or not building the tiles threw, because the catch above swallows the
            // exception and keeps any tiles already added.
            await base.Init();
        }
    }
}
