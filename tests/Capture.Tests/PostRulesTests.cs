/*
 * Rule tests for posts: which staff can see a post, how the timeline summary line is worded, and
 * how post events change the stored post while queueing matching server writes. The visibility and
 * summary tests are plain calls on small objects built in place. The store test uses the
 * process-wide storage, settings and REST task queue. It sits in the App collection and marks its
 * tasks completed at the end, so its writes are not sent later.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Capture.Mobile;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.State.Posts;
using Capture.Mobile.State.Posts.Events;
using Capture.Mobile.ViewModels.Extensions;
using WELVOTO.Mobile.Core.Services;
using WELVOTO.Mobile.Core.Services.Models;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Sync;
using Xunit;

namespace Capture.Tests
{
    public class PostVisibilityTests
    {
        /// <summary>
        /// Staff made by Staff belong to Room only, so Child is always in a staff member's room and
        /// OtherChild never is.
        /// </summary>
        static readonly Guid Room = Guid.NewGuid(), OtherRoom = Guid.NewGuid();
        static readonly MemberSummary Child = new MemberSummary { Id = Guid.NewGuid(), GroupIds = new List<Guid> { Room } };
        static readonly MemberSummary OtherChild = new MemberSummary { Id = Guid.NewGuid(), GroupIds = new List<Guid> { OtherRoom } };

        static EmployeeSummary Staff(params OrganisationRole[] roles) => new EmployeeSummary
        {
            Id = Guid.NewGuid(), UserId = Guid.NewGuid(), Roles = roles.ToList(), GroupIds = new List<Guid> { Room }, KeyMemberIds = new List<Guid>()
        };

        /// <summary>
        /// Builds a post about one child, or about no children when child is null. It defaults to
        /// published and shared with no staff.
        /// </summary>
        static PostDetail About(MemberSummary child, PostWorkflowStatus status = PostWorkflowStatus.Published, EmployeePublishOption option = EmployeePublishOption.NoEmployees) =>
            new PostDetail { WorkflowStatus = status, EmployeePublishOption = option, Members = child == null ? new Dictionary<Guid, string>() : new Dictionary<Guid, string> { [child.Id] = "child" } };

        /// <summary>
        /// Both children are passed as the known members, so the rule can look up each child's
        /// groups.
        /// </summary>
        static bool Sees(EmployeeSummary e, PostDetail p) => p.IsVisibileToEmployee(e, new[] { Child, OtherChild });

        [Fact]
        public void DraftsAndDisapprovedPostsStayWithTheirAuthorOrLeadership()
        {
            var teacher = Staff(OrganisationRole.Teacher);
            var disapproved = About(Child, PostWorkflowStatus.Disapproved);
            disapproved.CreatedByUserId = teacher.UserId;
            var draft = About(Child, PostWorkflowStatus.Draft, EmployeePublishOption.AllEmployees);

            Assert.False(Sees(teacher, disapproved));
            draft.CreatedByUserId = teacher.UserId;
            Assert.True(Sees(teacher, draft));
            draft.CreatedByUserId = Guid.NewGuid();
            // Admins and directors do not see another author's draft about a child. A director
            // does see a draft about no children, and a coordinator sees a published post about a
            // child outside their rooms.
            Assert.False(Sees(Staff(OrganisationRole.Admin), draft));
            Assert.False(Sees(Staff(OrganisationRole.Director), draft));
            Assert.True(Sees(Staff(OrganisationRole.Director), About(null, PostWorkflowStatus.Draft)));
            Assert.True(Sees(Staff(OrganisationRole.Coordinator), About(OtherChild)));
        }

        [Fact]
        public void PublishedPostsReachTheSharedStaffKeyPeopleAndLeadershipOfTheChildsRoom()
        {
            var teacher = Staff(OrganisationRole.Teacher);
            var admin = Staff(OrganisationRole.Admin);
            // Individual sharing matches the employee Id, not the UserId, so only the listed
            // teacher sees the post.
            var toTeacher = About(OtherChild, option: EmployeePublishOption.IndividualEmployees);
            toTeacher.EmployeesToShareWith = new List<Guid> { teacher.Id };
            // Group sharing compares the staff member's groups with EmployeeGroupsToShareWith.
            var toRoom = About(OtherChild, option: EmployeePublishOption.EmployeesInGroup);
            toRoom.EmployeeGroupsToShareWith = new List<Guid> { Room };

            Assert.True(Sees(teacher, toTeacher));
            Assert.False(Sees(Staff(OrganisationRole.Teacher), toTeacher));
            Assert.True(Sees(teacher, toRoom));
            // Sharing with all employees does not reach a teacher when the child is outside their
            // rooms, but it does reach an admin.
            Assert.False(Sees(teacher, About(OtherChild, option: EmployeePublishOption.AllEmployees)));
            Assert.True(Sees(admin, About(OtherChild, option: EmployeePublishOption.AllEmployees)));

            // a key child shows whatever the option; leadership sees the children of its rooms
            Assert.False(Sees(teacher, About(Child)));
            teacher.KeyMemberIds.Add(Child.Id);
            Assert.True(Sees(teacher, About(Child)));
            Assert.True(Sees(admin, About(Child)));
            Assert.False(Sees(admin, About(OtherChild)));

            // a parent's post that no one has converted shows to leadership
            var parents = About(OtherChild);
            // A post created by proxy shows to leadership even for a child outside its rooms,
            // until ConvertedToTeacher is set.
            parents.CreatedByProxy = true;
            Assert.True(Sees(admin, parents));
            parents.ConvertedToTeacher = true;
            Assert.False(Sees(admin, parents));
        }
    }

    public class PostSummaryTextTests
    {
        /// <summary>
        /// Members get the surname Lee; a null entry stays null, and the name Gone marks a deleted
        /// member. The author name carries surrounding spaces, which the expected text drops, and
        /// the summary's spans are joined to compare plain text.
        /// </summary>
        static string Text(EmployeePublishOption option, PostWorkflowStatus status, bool each, params string[] children)
        {
            TestPlatform.Init();
            var members = children.Select(c => c == null ? null : new MemberSummary { ForeName = c, SurName = "Lee", IsDeleted = c == "Gone" }).ToList();
            return string.Concat(Utils.GetFormattedPostSummaryText(members, " Sam Hill ", option, status, each).Spans.Select(s => s.Text));
        }

        [Fact]
        public void SummaryTellsWhoSharedWhatAboutWhom()
        {
            // With no staff, a draft is a private draft post. Shared drafts about children are
            // draft observations, and a published post shared with no staff is private.
            Assert.Equal("Sam Hill created a private draft post", Text(EmployeePublishOption.NoEmployees, PostWorkflowStatus.Draft, false));
            Assert.Equal("Sam Hill created a draft observation about Ann Lee", Text(EmployeePublishOption.AllEmployees, PostWorkflowStatus.Draft, false, "Ann"));
            Assert.Equal("Sam Hill created a private observation about Ann Lee", Text(EmployeePublishOption.NoEmployees, PostWorkflowStatus.Published, false, "Ann"));
            // Worked: of four entries, the null one and the deleted one are not counted, leaving
            // the first child named and 1 other.
            Assert.Equal("Sam Hill shared an observation about Ann Lee and 1 other", Text(EmployeePublishOption.EmployeesInGroup, PostWorkflowStatus.Published, false, "Ann", "Gone", null, "Bob"));
            Assert.Equal("Sam Hill shared an observation about Ann Lee and 2 others", Text(EmployeePublishOption.AllEmployees, PostWorkflowStatus.Published, false, "Ann", "Bob", "Cy"));
            // With each set to true, every child is named and the names are separated by commas.
            Assert.Equal("Sam Hill shared an observation about Ann Lee, Bob Lee, Cy Lee", Text(EmployeePublishOption.AllEmployees, PostWorkflowStatus.Published, true, "Ann", "Bob", "Cy"));
            // A null member list gives no spans at all.
            Assert.Empty(Utils.GetFormattedPostSummaryText(null, "Sam", EmployeePublishOption.AllEmployees, PostWorkflowStatus.Published).Spans);
        }
    }

    // The posts store keeps its state in the app's storage and queues its writes: one per process.
    [Collection("App")]
    public class PostStoreTests
    {
        [Fact]
        public async Task PostEventsChangeTheStoredPostAndQueueItsUpdate()
        {
            TestPlatform.Init();
            // Storage goes to a fresh temp folder unless the environment already names one, so
            // runs don't reuse old data.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CAPTURE_DATA_DIR")))
                Environment.SetEnvironmentVariable("CAPTURE_DATA_DIR", Path.Combine(Path.GetTempPath(), "capture-tests-" + Guid.NewGuid()));
            LocalStorage.Init();
            // nothing answers there, so the writes stay queued
            await DeviceSettings.Instance.SetValues("http://127.0.0.78/api/", "capture-tests", false);
            // The store instance is awaited before any dispatch, so the store is ready when the
            // events arrive.
            var store = await PostDetailStore.Instance;
            var id = Guid.NewGuid();
            var child = Guid.NewGuid();
            var photo = new ArtifactSummary { Id = Guid.NewGuid(), FileType = FileType.Image, Url = "/photos/a.jpg" };
            // The post is added first in its upload form. Each event below changes it by Id.
            store.Dispatch<PostDetailStore>(new PostAdded(new PostDetail { Id = id, Title = "Old", Members = new Dictionary<Guid, string> { [child] = "Ann" } }.ToUploadInfo(), false));

            store.Dispatch<PostDetailStore>(new TitleUpdated(id, "New"));
            store.Dispatch<PostDetailStore>(new MemberRemoved(id, child));
            store.Dispatch<PostDetailStore>(new ArtifactAdded(id, photo));

            IReadOnlyCollection<RestTaskInfo> tasks = null;
            // Polls up to 100 times at 50 ms, about five seconds in all, until the post's three
            // writes are queued.
            for (var i = 0; i < 100 && (tasks = await RestTaskProcessor.Instance.GetTasks(t => t.ItemId == id)).Count < 3; i++)
                await Task.Delay(50);
            var post = store.GetItem(id);
            Assert.Equal("New", post.Title);
            Assert.Empty(post.Members);
            Assert.Same(photo, post.Artifacts.Single());
            // URLs keep their placeholders. Data holds the quoted title for the PUT and is empty
            // for the other two, hence the trailing spaces.
            Assert.Equal(new[] { "PUT post/{0}/title \"New\"", "DELETE post/{0}/members/{1} ", "POST post/{0}/imageartifact/{1} " },
                tasks.Select(t => $"{t.Method} {t.RestUrl} {t.Data}"));
            // The artifact write carries the file's URL path for upload.
            Assert.Equal(new[] { "/photos/a.jpg" }, tasks.Last().FilePaths);
            // each write waits for the one before it
            Assert.Contains(tasks.First().Id, tasks.Last().DependentTaskIds);
            // the queue is the process's: these writes are not for the next test's server
            foreach (var task in tasks)
                task.Completed = true;
        }
    }
}
