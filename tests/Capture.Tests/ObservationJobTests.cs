/*
 * Drives the mobile app end to end through AppSession's text commands and checks what reaches the
 * in-process server's store for observation posts. A test usually signs in and opens a new
 * observation. Send issues a command without waiting, and Do issues one and then waits for the
 * given screen texts. Writes travel through the app's queue in their own time, so Held polls the
 * server's store until a post made in the last hour meets a condition. Served, the list of request
 * templates the server answered, is used to check which calls happened and in what order. Reads of
 * the store are taken under a lock on it.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CaptureApi;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Xunit;

namespace Capture.Tests
{
    /// <summary>
    /// Not placed in the App collection; each test builds its own AppSession.
    /// </summary>
    public class ObservationJobTests
    {
        /// <summary>Opens a new observation from the menu.</summary>
        static AppSession NewObservation(AppSession app)
        {
            // Waiting for [Publish] means the observation form is open and ready for input.
            app.Do("menu", "Create observation");
            app.Do("tap Create observation", "Shared With", "[Publish]");
            return app;
        }

        /// <summary>Signs in as Sarah Green and opens a new observation.</summary>
        static AppSession NewObservation() => NewObservation(new AppSession().SignIn());

        /// <summary>The posts the test made (the seeded ones are older).</summary>
        static System.Collections.Generic.IEnumerable<PostDetail> Made(AppSession app) => app.Store.Organisations[0].Posts.Where(p => p.DateCreated > DateTime.UtcNow.AddHours(-1));

        /// <summary>Waits until the server holds a post made here that meets the condition (the write queue sends on its own time).</summary>
        static PostDetail Held(AppSession app, Func<PostDetail, bool> condition)
        {
            // Polls every 200 ms for up to 60 seconds, reading the store under its lock, as every
            // store read in these tests does.
            for (var until = DateTime.UtcNow.AddSeconds(60); DateTime.UtcNow < until; Thread.Sleep(200))
                lock (app.Store)
                {
                    // Only posts dated within the last hour count, so seeded posts never meet a
                    // loose condition such as p => true.
                    var post = Made(app).FirstOrDefault(condition);
                    if (post != null)
                        return post;
                }
            // On timeout the message includes every post, the served requests and the app's
            // output, so a missing write can be traced.
            lock (app.Store)
                throw new Xunit.Sdk.XunitException("The server never held that post: " + Newtonsoft.Json.JsonConvert.SerializeObject(app.Store.Organisations[0].Posts) + "\nServed:\n" + string.Join("\n", app.Store.Served) + "\nOutput:\n" + app.Output);
        }

        /// <summary>
        /// Gets a child's id by forename from the first organisation; First throws if no member has
        /// that forename.
        /// </summary>
        static Guid Child(AppSession app, string foreName)
        {
            lock (app.Store)
                return app.Store.Organisations[0].Members.First(m => m.ForeName == foreName).Id;
        }

        [Fact]
        public void SavedObservationReachesTheServerWithEachField()
        {
            using (var app = NewObservation())
            {
                // Send does not wait, and the Do that follows waits until the last typed value
                // shows, so all three fields are set before the date.
                app.Send("type BorderedEntry = Sand play").Send("type BorderedEditor #1 = Built a castle").Send("type BorderedEditor #2 = Try water");
                app.Do("type Date Recorded = 01/12/2026", "{BorderedEditor} Try water", "date 01/12/2026");
                app.Do("tap Save", "Observation saved.");

                // The condition names the last field typed and the day of the date, so the post
                // found has received the later writes and not only its creation.
                var post = Held(app, p => p.NextSteps == "Try water" && p.DateRecorded.Day == 1);
                // AllEmployees matches the sharing option the form opened with.
                Assert.Equal(("Sand play", "Built a castle", EmployeePublishOption.AllEmployees), (post.Title, post.Notes, post.EmployeePublishOption));
                // Creating the post must be served before its title update, so the queue sends the
                // dependent PUT after the POST.
                lock (app.Store)
                    Assert.True(app.Store.Served.IndexOf("POST post/{id}") < app.Store.Served.IndexOf("PUT post/{id}/title"));

                // back closes the observation alone (a phone would not leave the app), and a pull brings the
                // server's copy, still shared with all staff
                app.Send("answer OK").Do("back", "Add an observation");
                // Back must close only the observation; the output must not show the app being
                // left.
                Assert.DoesNotContain("the phone would leave the app", app.Output);
                app.Do("pull", "Searching for changes");
                // Waits up to 30 seconds for the pull's progress text to clear before the list is
                // read.
                Assert.True(SpinWait.SpinUntil(() => !app.Screen.Contains("Searching for changes"), 30000));
                Assert.Contains("Sarah Green created a draft post", app.Screen);
            }
        }

        [Fact]
        public void PublishWithoutAnAchievementIsRefusedAndTheBlankTitleIsMadeOnSave()
        {
            using (var app = NewObservation())
            {
                // Publishing with no curriculum target is refused with a dialog; OK returns to the
                // form.
                app.Do("tap Publish", "Please add a curriculum before publishing.");
                app.Do("answer OK", "[Publish]");
                app.Do("tap Save", "Observation saved.");

                // The expected title is today's local date with an ordinal suffix on the day: 1,
                // 21 and 31 take st, 2 and 22 take nd, 3 and 23 take rd, and every other day takes
                // th, so day 22 gives 22nd and day 12 gives 12th.
                var post = Held(app, p => p.Title == DateTime.Now.ToString("dddd d") + DateTime.Now.Day switch { 1 or 21 or 31 => "st", 2 or 22 => "nd", 3 or 23 => "rd", _ => "th" } + DateTime.Now.ToString(" MMMM yyyy"));
                // The refused publish leaves the post a draft.
                Assert.Equal(PostWorkflowStatus.Draft, post.WorkflowStatus);
            }
        }

        [Fact]
        public void AchievementIsRecordedReplacedAndRemovedThenThePostPublishes()
        {
            using (var app = NewObservation())
            {
                app.Do("tap Tag a child", "Other Children");
                app.Do("pick Sunshine Room", "Amelia Taylor");
                app.Do("toggle Amelia Taylor", "(on) Amelia Taylor");
                app.Do("tap Done", "Tag a child (1)");
                app.Do("tap Add a target", "Early Years Foundation Stage");
                app.Do("pick Early Years Foundation Stage", "Communication and Language");
                // With one child tagged, the tree shows that child's earlier attainments (fetched while it shows).
                app.Until(() => app.Store.Served.Contains("GET member/{id}/achievements/{tree}"));
                app.Do("tap Communication and Language", "Listens attentively");
                app.Do("tap Listens attentively in a range of situations", "Attainment level");
                app.Do("pick Expected", "situations | Expected");
                // The first pick records one achievement at the Expected level.
                Held(app, p => p.Achievements.Count == 1 && p.Achievements[0].Level.Name == "Expected");

                app.Do("tap Listens attentively in a range of situations", "Attainment level");
                app.Do("pick Exceeding", "situations | Exceeding");
                // Picking another level replaces the achievement rather than adding one, so the
                // count stays at one.
                Held(app, p => p.Achievements.Count == 1 && p.Achievements[0].Level.Name == "Exceeding");

                app.Do("tap Exceeding", "situations | [image]");
                // Tapping the level clears the achievement; the condition also requires exactly
                // two target DELETE calls served by then.
                Held(app, p => p.Achievements.Count == 0 && app.Store.Served.Count(s => s == "DELETE post/{id}/achievements/target/{target}") == 2);
                app.Do("tap Speaks in sentences to share ideas", "Attainment level");
                // This target is not checked with Held here; publishing below shows whether it was
                // kept.
                app.Do("pick Emerging", "ideas | Emerging");

                app.Do("tap Done", "Add a target (1)");
                app.Do("tap Publish", "Observation published.");
                app.Do("answer OK", "Add an observation");
                var post = Held(app, p => p.WorkflowStatus == PostWorkflowStatus.Published);
                // Only the target picked last remains on the published post.
                Assert.Equal("Speaks in sentences to share ideas", post.Achievements.Single().TargetSummary);
            }
        }

        [Fact]
        public void DeletedObservationLeavesTheServer()
        {
            using (var app = NewObservation())
            {
                // The post must exist on the server before the delete, or there would be nothing
                // to remove.
                Held(app, p => true);
                app.Do("tap Delete", "Are you sure you want to delete this post?");
                app.Do("answer Yes", "Add an observation");

                // Polls for up to 30 seconds until no recent post is left, then asserts under the
                // lock.
                for (var until = DateTime.UtcNow.AddSeconds(30); DateTime.UtcNow < until && Made(app).Any();)
                    Thread.Sleep(200);
                lock (app.Store)
                    Assert.Empty(Made(app));
            }
        }

        [Fact]
        public void ObservationEditedFromItsDetailChangesOnTheServer()
        {
            using (var app = NewObservation())
            {
                app.Send("type BorderedEntry = Mine");
                app.Do("tap Save", "Observation saved.");
                app.Send("answer OK");
                app.Do("back", "Sarah Green created a draft post");
                // row 1 opens the first list entry, whose detail shows the Edit button and the
                // saved title.
                app.Do("row 1", "toolbar [Edit]", "Mine");
                app.Do("tap Edit", "{BorderedEntry} Mine");
                app.Send("type BorderedEntry = Mine edited");
                // No Save follows the edit, so the typed change alone must reach the server.
                Held(app, p => p.Title == "Mine edited");
            }
        }

        [Fact]
        public void PickedPhotoAndVideoAreUploadedAndARemovedOneLeavesTheServer()
        {
            using (var app = NewObservation())
            {
                // A 1x1 PNG and a few bytes standing for a video, as the gallery would hold them.
                File.WriteAllBytes(Path.Combine(app.PickDir, "a.png"), AppSession.Png);
                // The content is zeros; the test only needs a file the picker can return.
                File.WriteAllBytes(Path.Combine(app.PickDir, "b.mp4"), new byte[64]);
                app.Do("tap Add a photo or video", "Pick Photo from Gallery");
                app.Do("tap Pick Photo from Gallery", "[Delete]");
                app.Do("tap Pick Video from Gallery", "[image] | [image] | [Delete]");

                // Both picked files become artifacts on the post.
                var post = Held(app, p => p.Artifacts.Count == 2);
                var video = post.Artifacts.Single(a => a.FileType == FileType.Video);
                // The video's first reduced image must have a URL different from the video's own.
                Assert.NotEqual(video.Url, video.ReducedImages[0].Url);

                app.Do("tap Delete", "Pick Photo from Gallery");
                // After Delete, only the video remains on the server.
                Held(app, p => p.Artifacts.Count == 1 && p.Artifacts[0].FileType == FileType.Video);

                // An empty gallery is a cancel: nothing is added.
                File.Delete(Path.Combine(app.PickDir, "a.png"));
                app.Do("tap Pick Photo from Gallery", "Pick Video from Gallery");
                // The label counts one item, the video still on the post.
                app.Do("tap Done", "Add a photo or video (1)");
            }
        }

        [Fact]
        public void TaggedChildrenReachTheServerAndAnUntaggedOneLeavesIt()
        {
            using (var app = NewObservation())
            {
                // A user with key children sees both the Key Children and Other Children lists.
                app.Do("tap Tag a child", "Key Children", "Other Children");
                app.Do("toggle Noah Jones", "(on) Noah Jones");
                // The All staff filter shows no members and asks a question; answering No returns
                // to the lists, and the count of two at Done shows the earlier toggle was kept.
                app.Do("pick All staff", "No members");
                app.Do("answer No", "Other Children");
                app.Do("pick Sunshine Room", "Amelia Taylor");
                app.Do("toggle Amelia Taylor", "(on) Amelia Taylor");
                app.Do("tap Done", "Tag a child (2)");
                // Child looks up the room child's id, so the check does not depend on a fixed seed
                // id.
                Held(app, p => p.Members.Count == 2 && p.Members.ContainsKey(Child(app, "Amelia")));

                app.Do("tap Tag a child", "(on) Noah Jones");
                app.Do("toggle Noah Jones", "(off) Noah Jones");
                app.Do("tap Done", "Tag a child (1)");
                // Untagging removes only that member from the post.
                Held(app, p => p.Members.Count == 1 && p.Members.ContainsKey(Child(app, "Amelia")));
            }
        }

        [Fact]
        public void WithoutClassesATeacherTaggingIsOfferedToSetThemUp()
        {
            using (var app = new AppSession())
            {
                // Signing in with "HR" in organisation 1 reaches an organisation with no
                // curricula, so opening the form first offers to add them.
                app.SignIn("HR", organisation: 1).Do("menu", "Create observation");
                app.Do("tap Create observation", "No curricula have been added");
                app.Do("answer No", "[Publish]");
                // With no classes, tagging offers to set classes up instead of opening the picker;
                // declining leaves the form without the children lists.
                app.Do("tap Tag a child", "There are no classes for this organisation. Do you want to set them up?");
                app.Do("answer No", "[Publish]");
                Assert.DoesNotContain("Key Children", app.Screen);
            }
        }

        [Fact]
        public void PostIsLinkedToAnotherSavedPostOfItsChildAndUnlinked()
        {
            using (var app = NewObservation())
            {
                app.Do("tap Tag a child", "Key Children");
                app.Do("toggle Olivia Smith", "(on) Olivia Smith");
                app.Do("tap Done", "Tag a child (1)");
                // With no other saved post for the child, linking has nothing to offer.
                app.Do("tap Link a post", "No linked observations");
                app.Do("answer OK", "Tag a child (1)");
                app.Send("type BorderedEntry = First words");
                // Keeps the first post's id, so the second post's link can be checked against it.
                var first = Held(app, p => p.Title == "First words" && p.Members.Count == 1).Id;
                app.Do("back", "Add an observation");

                // Reuses the signed-in session to open a second observation.
                NewObservation(app);
                app.Do("tap Tag a child", "Key Children");
                app.Do("toggle Olivia Smith", "(on) Olivia Smith");
                app.Do("tap Done", "Tag a child (1)");
                app.Do("tap Link a post", "First words");
                app.Do("toggle Switch", "(on) Switch");
                // Turning the switch on must add the first post to this post's linked
                // observations.
                Held(app, p => p.LinkedObservations.Contains(first));
                app.Do("toggle Switch", "(off) Switch");
                // Turning it off must remove the link through a DELETE LinkPost call; p.Id !=
                // first picks out the second post.
                Held(app, p => p.Id != first && p.Members.Count == 1 && p.LinkedObservations.Count == 0 && app.Store.Served.Contains("DELETE post/{id}/LinkPost/{other}"));
            }
        }

        [Fact]
        public void StaffSharingChoicesReachTheServer()
        {
            using (var app = NewObservation())
            {
                Guid rainbow, tom, priya;
                // The ids are read once under the lock, so the later conditions compare ids and
                // not names.
                lock (app.Store)
                {
                    rainbow = app.Store.Organisations[0].Groups.First(g => g.GroupName == "Rainbow Room").Id;
                    tom = app.Store.Organisations[0].Employees.First(e => e.FirstName == "Tom").Id;
                    priya = app.Store.Organisations[0].Employees.First(e => e.FirstName == "Priya").Id;
                }
                app.Do("tap Shared With All employees", "Share post with employees");
                app.Do("pick Employees In Group", "Rainbow Room");
                app.Do("toggle Rainbow Room", "(on) Rainbow Room");
                Held(app, p => p.EmployeeGroupsToShareWith.Contains(rainbow) && p.EmployeePublishOption == EmployeePublishOption.EmployeesInGroup);
                // the roles replace the group list; Priya is the teacher
                Assert.DoesNotContain("Rainbow Room", app.Do("pick Role", "(off) Teacher"));
                // row 3 is the Teacher role; the employee expected in EmployeesToShareWith is the
                // one holding it.
                app.Do("row 3", "(on) Teacher");
                Held(app, p => p.EmployeesToShareWith.Contains(priya));
                app.Do("pick All In Group", "Tom Baker");
                app.Do("toggle Tom Baker", "(on) Tom Baker");
                Held(app, p => p.EmployeesToShareWith.Contains(tom));
                app.Do("pick All Employees", "ShareOptions: All Employees");
                // Choosing All Employees sets the publish option back to all employees.
                Held(app, p => p.EmployeePublishOption == EmployeePublishOption.AllEmployees);
                app.Do("tap Done", "[Publish]");
            }
        }

        [Fact]
        public void WithoutCurriculaTheOrganisationChoosesThem()
        {
            using (var app = new AppSession())
            {
                Guid characteristics;
                lock (app.Store)
                    characteristics = app.Store.Trees.First(t => t.Root.Name.StartsWith("Characteristics")).Id;
                app.SignIn("HR", organisation: 1).Do("menu", "Create observation");
                app.Do("tap Create observation", "No curricula have been added");
                // Answering Yes opens the curricula chooser instead of the observation form; Save
                // returns to the form.
                app.Do("answer Yes", "[Save]");
                app.Do("tap Characteristics of Effective Learning", "(on) Characteristics of Effective Learning");
                app.Do("tap Save", "[Publish]");
                lock (app.Store)
                    Assert.Equal(new[] { characteristics }, app.Store.Organisations[1].TargetTreeIds);
            }
        }

        [Fact]
        public void WritesMadeOfflineAreSentInDependencyOrderWhenTheServerIsBack()
        {
            using (var app = new AppSession().SignIn())
            {
                // Keeps the server's URL so that a new server can be started on it after this one
                // stops.
                var url = app.Server.Urls.First();
                app.Server.StopAsync().Wait();
                NewObservation(app);
                app.Send("type BorderedEntry = Offline");
                // Two seconds for the queue to try; with the server stopped, no POST may be
                // recorded.
                Thread.Sleep(2000);
                lock (app.Store)
                    Assert.DoesNotContain("POST post/{id}", app.Store.Served);

                // Passing the same store keeps its data and the Served list these checks read.
                using (Program.Start(url, null, app.Store))
                {
                    // The next write starts the queue, which sends what waited first.
                    app.Send("type BorderedEditor #1 = Back online");
                    Held(app, p => p.Title == "Offline" && p.Notes == "Back online");
                    lock (app.Store)
                        Assert.True(app.Store.Served.IndexOf("POST post/{id}") < app.Store.Served.IndexOf("PUT post/{id}/title"));
                }
            }
        }
    }
}
