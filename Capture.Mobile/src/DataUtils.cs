/*
 * Loads organisation data into the shared App.State store and raises static start and end events
 * around the post, member, group and target phases. LoadOrgData runs a full forced load when no
 * change id is stored or no posts exist: posts first, then members and groups, then targets, then
 * the latest change id is recorded. Otherwise it loads members, groups and targets without forcing
 * and syncs changes in the background. ForceOrgDataRefresh reloads the chosen parts on demand. The
 * file also wires video play commands onto artifacts, by messaging on iOS or by pushing a modal
 * media player page elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Capture.Mobile.Extensions;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Transport;
using Capture.Mobile.ViewModels;
using Capture.Mobile.Views;
using WELVOTO.Mobile.Core;
using WELVOTO.Mobile.Core.Sync;
using Plugin.DeviceInfo;
using Plugin.DeviceInfo.Abstractions;
using Plugin.MediaManager;
using Plugin.MediaManager.Abstractions.Enums;
using Capture.Mobile.Shared.Enums;
using Xamarin.Forms;
using Xamvvm;
using TargetSummary = Capture.Mobile.ViewModels.TargetSummary;
using Colours = Capture.Mobile.ViewModels.Colours;

namespace Capture.Mobile
{
    public static class DataUtils
    {
        public static event EventHandler GroupDataSyncStart;
        public static event EventHandler GroupDataSyncEnd;
        public static event EventHandler PostDataSyncStart;
        public static event EventHandler PostDataSyncEnd;
        public static event EventHandler TargetDataSyncStart;
        public static event EventHandler TargetDataSyncEnd;
        public static event EventHandler MemberDataSyncStart;
        public static event EventHandler MemberDataSyncEnd;

        /// <summary>
        /// Returns only what LoadTargets reports, so failures in post, member or group loading do
        /// not change the result.
        /// </summary>
        public static async Task<bool> LoadOrgData()
        {
            var success = true;

            // Load incremental changes - Async if store has changeid
            var syncStore = await SyncStore.Instance;
            // A full forced load runs when no change id is stored or the post collection is empty;
            // otherwise local data is read and changes sync in the background.
            if (string.IsNullOrEmpty(syncStore.LastChangeId) || !App.State.Posts.Any())
            {
                PostDataSyncStart?.Invoke(null, null);

                await App.State.Posts.SynchroniseAll();

                PostDataSyncEnd?.Invoke(null, null);

                await LoadMembersAndGroups(true);

                success = await LoadTargets(true);

                // Then grab last changeId
                var lastChangeId = await SyncChangesService.GetLastChangeId();
                // The id is read after the full load completes; an empty Guid is not stored, so
                // the next call takes the full path again.
                if (lastChangeId != Guid.Empty)
                {
                    syncStore.LastChangeId = lastChangeId.ToString();
                }
                
                
            }
            else
            {
                // Store already sync'd, change to async sync and load from local db
                var app = (App)Xamarin.Forms.Application.Current;

                await LoadMembersAndGroups(false);

                success = await LoadTargets(false);

                PostDataSyncStart?.Invoke(null, null);

                // The sync is started without awaiting, so LoadOrgData returns before syncing
                // finishes and PostDataSyncEnd below fires right after the task is scheduled.
                _ = Task.Run(async () =>
                {
                    await SyncChangesService.SyncChanges(app.AppSyncService);
                });

                PostDataSyncEnd?.Invoke(null, null);
            }

            return success;
        }

        /// <summary>
        /// Both flags default to false, so a bare call does nothing. Targets load first and the
        /// LoadTargets result is discarded; members and groups are loaded unforced after a change
        /// sync.
        /// </summary>
        public static async Task ForceOrgDataRefresh(bool targets = false, bool membersAndGroups = false)
        {
            if (targets)
            {
                await LoadTargets(true);
            }

            if (membersAndGroups)
            {
                var app = (App) Xamarin.Forms.Application.Current;
                await SyncChangesService.SyncChanges(app.AppSyncService);
                
                await LoadMembersAndGroups();
            }
        }

        /// <summary>
        /// Returns null when App.State is null or the key is absent. The config is fetched once and
        /// cached in App.State, so later calls read the stored settings.
        /// </summary>
        public static async Task<string> GetAppSettingValue(string key)
        {
            string value = null;
            if (App.State == null) return value;
            if (App.State.ActorSystemConfig == null)
            {
                App.State.ActorSystemConfig = await new ConfigService().GetConfig();
            }

            App.State?.ActorSystemConfig?.AppSettings?.TryGetValue(key, out value);

            return value;
        }

        /// <summary>
        /// The member and group events nest: member start, group start, then member end and group
        /// end once the per-group maps are rebuilt.
        /// </summary>
        private static async Task LoadMembersAndGroups(bool force = false)
        {
            MemberDataSyncStart?.Invoke(null, null);

            IOrganisationService orgService = new OrganisationService();

            App.State.Set(await orgService.GetMembersForOrganisation(force));

            GroupDataSyncStart?.Invoke(null, null);

            App.State.Set(await new GroupService().GetGroups(force));

            App.State.Set(new Dictionary<Guid, List<EmployeeSummary>>());

            App.State.Set(new Dictionary<Guid, List<MemberSummary>>());
            var groupDictionaries = App.State.GroupSummaries;
            // Copies of the per-group maps are filled and stored back only after every group has
            // been processed, one group at a time with two awaited calls each.
            var localMembersByGroup = App.State.MembersByGroup.ToDictionary(c => c.Key, c => c.Value);
            var localEmployeesByGroup = App.State.EmployeesByGroup.ToDictionary(c => c.Key, c => c.Value);
            if (groupDictionaries != null && groupDictionaries.Count > 0)
            {
                IGroupService groupService = new GroupService();
                foreach (var groupDictionary in groupDictionaries)
                    if (groupDictionary != null)
                    {
                        var members =
                            await groupService.GetMembersForGroup(groupDictionary.Id);
                        // A null result leaves any existing entry for that group in the copy
                        // untouched.
                        if (members != null)
                        {
                            localMembersByGroup[groupDictionary.Id] = members;
                        }
                        
                        var employees = await groupService.GetEmployeesForGroup(groupDictionary.Id);
                        if (employees != null)
                        {
                            localEmployeesByGroup[groupDictionary.Id] = employees;
                        }
                    }
            }

            App.State.Set(localMembersByGroup);
            App.State.Set(localEmployeesByGroup);

            MemberDataSyncEnd?.Invoke(null, null);

            GroupDataSyncEnd?.Invoke(null, null);
        }


        /// <summary>
        /// Returns false only when GetTargets yields null; Targets and FlattenedTargets then keep
        /// their old values, yet the end event still fires. Entries are keyed by tree id, so
        /// reloading a tree overwrites its previous entry.
        /// </summary>
        private static async Task<bool> LoadTargets(bool force = false)
        {
            IOrganisationService organisationService = new OrganisationService();

            bool errorOccurred = false;
            TargetDataSyncStart?.Invoke(null, null);

            if (App.State.AllTargets == null)
            {
                App.State.AllTargets = new Dictionary<Guid, List<TargetSummary>>();
            }

            var allTargetsReadModel = await organisationService.GetTargets(force);
            if (allTargetsReadModel == null)
            {
                errorOccurred = true;
            }
            else
            {
                List<TargetTransportSummary> allFlattenedTargets = new List<TargetTransportSummary>();
                foreach (var target in allTargetsReadModel)
                {
                    var targetTreeId = target.TargetId.Value;
                    // This tree's flattened list, used below to look up each child's Order.
                    var flattenedTargets = target.DescendantsAndSelf();
                    allFlattenedTargets.AddRange(flattenedTargets);
                    var curriculum = target.ToTargetSummary();
                    
                    var tree = await organisationService.GetTargetTreeInfo(targetTreeId);
                    // Trees without an age band level get their top groups wrapped in one
                    // "Categories" group, so the two-level loop below colours those groups as
                    // children; for example, groups A and B become Categories containing A and B,
                    // and A and B are coloured.
                    if (tree.AgeBandLevel == null)
                    {
                        var categories = new List<TargetSummary>()
                        {
                            new TargetSummary()
                            {
                                Name = "Categories",
                                GroupedTargets = curriculum.GroupedTargets,
                            }
                        };

                        curriculum.GroupedTargets = new ObservableCollection<TargetSummary>(categories);
                    }
                    
                    var groupedTargets = curriculum.GroupedTargets.ToList();
                    
                    var attainments = tree.AttainmentLevels.ToList();

                    foreach (var groupedTarget in groupedTargets)
                    {
                        foreach (var childTarget in groupedTarget.GroupedTargets)
                        {
                            // Children not found in this tree's flattened list get
                            // Colours.Select(0); found ones use Order % 10, so Order 23 gives
                            // Colours.Select(3).
                            var colour = Colours.Select(0);
                            var orderedTarget = flattenedTargets.FirstOrDefault(t => t.TargetId == childTarget.TargetId);

                            if (orderedTarget != null)
                            {
                                colour = Colours.Select(orderedTarget.Order % 10);
                            }

                            childTarget.BackgroundColour = colour;
                            childTarget.TextColour = "#FFFFFF"; // White
                            childTarget.FontWeight = FontAttributes.None;
                        }
                        groupedTarget.GroupedTargets = new ObservableCollection<TargetSummary>(groupedTarget.GroupedTargets);
                    }

                    App.State.AllTargets[targetTreeId] = groupedTargets;

                    App.State.AllTargetNames[targetTreeId] = curriculum.Name;

                    App.State.AttainmentLevels[targetTreeId] = attainments;
                }

                App.State.Targets = allTargetsReadModel;
                App.State.FlattenedTargets = allFlattenedTargets;
            }

            TargetDataSyncEnd?.Invoke(null, null);
            return !errorOccurred;
        }

        /// <summary>
        /// Sets play commands on video artifacts only, and a null sequence is ignored. T is the
        /// sender type for the iOS message, so pageModel must be an instance of T or the cast
        /// throws when the command runs.
        /// </summary>
        public static void AssignArtifactCommands<T>(this IEnumerable<Artifact> artifacts, IBasePageModel pageModel) where T : class
        {
            if (artifacts == null) return;

            foreach (var artifact in artifacts)
            {
                AssignArtifactCommands<T>(artifact, pageModel);
            }
        }

        private static void AssignArtifactCommands<T>(Artifact artifact, IBasePageModel pageModel) where T : class
        {
            if (artifact == null) return;

            if (artifact.FileType == FileType.Video)
            {
                // On iOS the command only sends "ShowVideoPlayer" with the artifact URL, and its
                // parameter is ignored.
                if (CrossDeviceInfo.Current.Platform == Platform.iOS)
                {
                    artifact.PlayVideoCommand = new Command<MediaPlayerViewModel>((MediaPlayerViewModel param) =>
                    {
                        MessagingCenter.Send<T, string>((T) pageModel, "ShowVideoPlayer", artifact.Url);
                    });
                }
                else
                {
                    // Elsewhere it builds a video player model for the URL, takes the matching
                    // page from the page cache and pushes it modally over the current page.
                    artifact.PlayVideoCommand = new Command(async () =>
                    {
                        var model = new MediaPlayerViewModel
                        {
                            FileLocation = artifact.Url,
                            FileType = MediaFileType.Video
                        };

                        var page = pageModel.GetPageFromCache<MediaPlayerViewModel>(model);
                        
                        await XamvvmCore.CurrentFactory.PushModalPageAsync(pageModel.GetCurrentPage(), page);
                    });
                }
            }
        }


    }
}
