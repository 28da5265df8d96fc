/*
 * Applies changes received from server sync to the device's local storage and in-memory state.
 * BatchUpdateFromMessages passes each Message in order to UpdateFromMessage, which converts the
 * payload with MessageToPayloadState and branches on PayloadType. Member, organisation and group
 * summaries are written to LocalStorage, and member and group changes are also copied into
 * App.State lists. Posts, notifications, message details, photo books and employee summaries
 * become events dispatched to the matching ApplicationState store. The change id of the last
 * message in a batch, if non-empty, is then stored as SyncStore's LastChangeId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Reactive.Linq;
using Capture.Mobile.Common;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Sync;
using WELVOTO.Mobile.Models.Transport;
using Capture.Mobile.State.Posts;
using Capture.Mobile.ViewModels.Extensions;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared;
using Capture.Mobile.State.Messages;
using Capture.Mobile.State.PhotoBooks;
using Capture.Mobile.State.Notifications;
using Capture.Mobile.State.Employees;
using Capture.Mobile.Shared.Transport;

namespace Capture.Mobile.Services
{
    // This is responsible for updating local device stores with the changes we receive
    // from server sync.
    public partial class SyncService : ISyncService
    {
        /// <summary>
        /// The application state whose Posts, Notifications, Messages, PhotoBooks and Employees
        /// stores receive events built from incoming changes.
        /// </summary>
        private readonly ApplicationState _appState;

        /// <summary>
        /// An already finished task; awaiting it lets UpdateLastChange complete at once without
        /// touching the sync store.
        /// </summary>
        private static readonly Task _completedTask = Task.FromResult(true);
        /// <summary>
        /// Filled from DeviceSettings on the first message handled while it is still Guid.Empty.
        /// </summary>
        private Guid _loggedInUserId = Guid.Empty;


        public SyncService(ApplicationState appState)
        {
            _appState = appState;
        }

        /// <summary>
        /// Applies the messages one at a time in list order, each awaited before the next.
        /// lastChange takes the result of every message, so if the final one fails and returns
        /// null, no change id is saved even when earlier messages succeeded: with ids a and b
        /// followed by a failing third, lastChange ends null.
        /// </summary>
        public async Task BatchUpdateFromMessages(List<Message> msgs)
        {
            string lastChange = string.Empty;
            if (msgs != null)
            {
                foreach (Message m in msgs)
                {
                    lastChange = await UpdateFromMessage(m);
                }
            }

            // Only a non-empty id reaches SyncStore, so a null or empty list leaves the stored
            // LastChangeId as it was.
            if (!string.IsNullOrEmpty(lastChange))
            {
                (await WELVOTO.Mobile.Core.Sync.SyncStore.Instance).LastChangeId = lastChange;
            }
        }

        public async Task UpdateLastChange(string changeId)
        {
            await _completedTask;
        }

        /// <summary>
        /// Returns the message's ChangeId when it was applied, when its payload is null, or when
        /// its PayloadType matches no case. Returns null for a null message or when any step
        /// throws, which is how BatchUpdateFromMessages learns of a failure.
        /// </summary>
        public async Task<string> UpdateFromMessage(Message msg, bool delete = false)
        {
           try
            {
                if (msg == null)
                {
                    return null;
                }

                if (_loggedInUserId == Guid.Empty)
                {
                    _loggedInUserId = DeviceSettings.Instance.UserId;
                }

                // A change with no payload still counts as handled, so the batch's last change id
                // can move past it.
                if (msg.Payload == null)
                {
                    return msg.ChangeId;
                }

                switch (msg.PayloadType)
                {
                    case "MemberSummary":
                        var member = MessageToPayloadState<MemberSummary>(msg);

                        // Deleted members are removed from local storage and others saved under
                        // their Id string; application state is updated in both cases below.
                        if (member.IsDeleted)
                        {
                            // local storage
                            await LocalStorage.DeleteObject<MemberSummary>(member.Id.ToString());
                        }
                        else
                        {
                            // local storage
                            await LocalStorage.SaveAsync<MemberSummary>(member.Id.ToString(), member);
                        }
                        UpdateMemberDetailsInApplicationState(member);
                        break;

                    case "OrganisationSummary":
                        var organisation = MessageToPayloadState<OrganisationSummary>(msg);
                        await LocalStorage.SaveAsync<OrganisationSummary>(organisation.Id.ToString(), organisation);
                        break;

                    case "PostDetail":
                        var post = MessageToPayloadState<PostDetail>(msg);
                        // Each store dispatch runs on the thread pool and is awaited, so the next
                        // message is not handled until the event has been dispatched.
                        await Task.Run(() =>
                        {
                            _appState.Posts.Dispatch<PostDetailStore>(new Capture.Mobile.State.Posts.Events.PostAdded(post.ToUploadInfo(), false));
                        });
                        break;

                    case "GroupSummary":
                        var group = MessageToPayloadState<GroupSummary>(msg);
                        await LocalStorage.SaveAsync<GroupSummary>(group.Id.ToString(), group);
                        // The group is saved before its member lookup is rebuilt from stored
                        // members.
                        await UpdateGroupMembersInLocalStorage(group);
                        break;

                    case "Notification":
                        var notification = MessageToPayloadState<Notification>(msg);
                        await Task.Run(() =>
                        {
                            _appState.Notifications.Dispatch<NotificationStore>(new Capture.Mobile.State.Notifications.Events.NotificationRaised(notification));
                        });
                        break;

                    case "MessageDetail":
                        var message = MessageToPayloadState<MessageDetail>(msg);
                        await Task.Run(() =>
                        {
                            _appState.Messages.Dispatch<MessageDetailStore>(new Capture.Mobile.State.Messages.Events.MessageCreated(message, false));
                        });
                        break;

                    case "PhotoBookDetail":
                        var photoBook = MessageToPayloadState<PhotoBookDetail>(msg);
                        await Task.Run(() =>
                        {
                            _appState.PhotoBooks.Dispatch<PhotoBookStore>(new Capture.Mobile.State.PhotoBooks.Events.PhotoBookAdded(photoBook, false));
                        });
                        break;

                    case "EmployeeSummary":
                        var employee = MessageToPayloadState<EmployeeSummary>(msg);
                        await Task.Run(() =>
                        {
                            _appState.Employees.Dispatch<EmployeeStore>(new Capture.Mobile.State.Employees.Events.EmployeeCreated(employee));
                        });
                        break;
                }
                
                return msg.ChangeId;
            }
            catch (Exception)
            {
            }
            // Reached only after an exception was swallowed above; null marks the message as
            // failed to the batch.
            return null;
        }

        /// <summary>
        /// Mirrors a member change into App.State: MemberSummaries is rebuilt without the member,
        /// then the member is appended again unless deleted, so an update moves it to the end of
        /// the list. Every exception is swallowed, so a failure midway can leave the member list
        /// set but the group lists unchanged.
        /// </summary>
        private void UpdateMemberDetailsInApplicationState(MemberSummary member)
        {
            try
            {
                if (member == null)
                {
                    return;
                }

                // Application state
                if (App.State != null)
                {
                    if(App.State.MemberSummaries == null)
                    {
                        App.State.Set(new List<MemberSummary>());
                    }

                    var members = App.State.MemberSummaries.ToList();
                    if (members.Any(x => x.Id == member.Id))
                    {
                        members = App.State.MemberSummaries.Where(x => x.Id != member.Id).ToList();
                    }
                    if (!member.IsDeleted)
                    {
                        members.Add(member);
                    }
                    App.State.Set(members);

                    // Works on a copy of MembersByGroup and sets it back whole. For a member in G1
                    // but not G2, an update removes the old entry from G1 and appends the new one,
                    // a deletion only removes it, and G2 is left as it was.
                    var groupMembersInState = App.State.MembersByGroup?.ToDictionary(c => c.Key, c => c.Value);
                    if (groupMembersInState != null)
                    {
                        // The keys are copied to a list because the loop assigns entries of the
                        // same dictionary.
                        foreach (var groupId in groupMembersInState.Keys.ToList())
                        {
                            var groupMembers = groupMembersInState[groupId];
                            var hadMember = groupMembers.Any(x => x.Id == member.Id);
                            if (hadMember)
                            {
                                groupMembers = groupMembers.Where(x => x.Id != member.Id).ToList();
                            }
                            // The member is added back only to groups that already held the
                            // member.
                            if (!member.IsDeleted && hadMember)
                            {
                                groupMembers.Add(member);
                            }
                            groupMembersInState[groupId] = groupMembers;
                        }

                        App.State.Set(groupMembersInState);
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Replaces the group in App.State.GroupSummaries and, when the group lists members,
        /// rebuilds that group's entry in the stored MembersByGroup lookup. Each member id is read
        /// from local storage: with members a, b and c where b is not stored and c is deleted, the
        /// entry becomes just a.
        /// </summary>
        private async Task UpdateGroupMembersInLocalStorage(GroupSummary group)
        {
            try
            {
                if (group == null)
                {
                    return;
                }

                // Application state
                if (App.State != null)
                {
                    if (App.State.GroupSummaries == null)
                    {
                        App.State.Set(new List<GroupSummary>());
                    }

                    var groups = App.State.GroupSummaries.ToList();
                    if (groups.Any(x => x.Id == group.Id))
                    {
                        groups = groups.Where(x => x.Id != group.Id).ToList();
                    }
                    groups.Add(group);

                    if ((group.Members != null) && group.Members.Any())
                    {
                        var groupMembers = new List<MemberSummary>();
                        foreach (var memberId in group.Members)
                        {
                            MemberSummary member = await LocalStorage.GetSingle<MemberSummary>(memberId.ToString());
                            if ((member != null) && (!member.IsDeleted))
                            {
                                groupMembers.Add(member);
                            }
                        }

                        // The lookup is saved and put into App.State only if one is already
                        // stored; when none is, the rebuilt members are dropped. A group with no
                        // members leaves its existing entry unchanged.
                        Dictionary<Guid, List<MemberSummary>> lookup = await LocalStorage.GetSingleValueByKeyAsync<Dictionary<Guid, List<MemberSummary>>>("MembersByGroup");
                        if (lookup != null)
                        {
                            if (lookup.ContainsKey(group.Id))
                            {
                                lookup[group.Id] = groupMembers;
                            }
                            else
                            {
                                lookup.Add(group.Id, groupMembers);
                            }

                            await LocalStorage.SaveByKeyAsync<Dictionary<Guid, List<MemberSummary>>>("MembersByGroup", lookup);

                            if (App.State != null)
                            {
                                App.State.Set(lookup);
                            }
                        }
                    }
                    // Set after the lookup work, so an exception while reading members or the
                    // lookup leaves the group list in state unchanged.
                    App.State.Set(groups);
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// A change's payload arrives as the JSON of its read model; this reads it as T.
        /// </summary>
        private static T MessageToPayloadState<T>(Message msg)
        {
            // Tries three forms in turn: a payload already of type T, a JToken converted with
            // ToObject, and otherwise the payload's text parsed as JSON. A conversion failure
            // throws and is caught in UpdateFromMessage.
            if (msg.Payload is T state)
                return state;
            var json = msg.Payload as Newtonsoft.Json.Linq.JToken;
            return json != null ? json.ToObject<T>() : Newtonsoft.Json.JsonConvert.DeserializeObject<T>(msg.Payload.ToString());
        }
    }
}
