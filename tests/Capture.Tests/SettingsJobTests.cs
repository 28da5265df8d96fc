/*
 * Tests the signed-in app's menu pages (notifications, settings, portal pages, About, diagnostics,
 * retrying failed tasks and the admin PIN reset) through an AppSession. The tests check both the
 * screen and the server's store. Count tallies exact entries in the store's Served log, and the
 * tests compare counts taken before and after a step to tell whether a sync, a live-channel join
 * or a retry happened. CommentOn writes notifications straight into the store as if another
 * employee had commented, so the app only learns of them through a sync or a live channel. Some
 * tests also remove or restore store data between app steps to make a server call fail or succeed.
 */
using System;
using System.Linq;
using System.Threading;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.Transport;
using Xunit;

namespace Capture.Tests
{
    public class SettingsJobTests
    {
        /// <summary>
        /// Matching is exact, so callers pass the logged form with route placeholders, such as
        /// "POST post/{id}/members/{mid}".
        /// </summary>
        static int Count(AppSession app, string call)
        {
            lock (app.Store)
                return app.Store.Served.Count(s => s == call);
        }

        /// <summary>Tom Baker, on another device, comments on each of these posts of Sarah Green's.</summary>
        static void CommentOn(AppSession app, Guid[] postIds)
        {
            lock (app.Store)
            {
                // The first organisation is the one the session signs in to.
                var org = app.Store.Organisations[0];
                var (sarah, tom) = (org.Employees.First(e => e.FirstName == "Sarah"), org.Employees.First(e => e.FirstName == "Tom"));
                // Only posts whose ids are in postIds get a notification, in the order of
                // org.Posts, and each title carries the post's index in postIds, so the second
                // id's notification reads "commented #1".
                foreach (var post in org.Posts.Where(p => postIds.Contains(p.Id)))
                    org.Changed(new Notification
                    {
                        Id = Guid.NewGuid(), Origin = tom.DisplayName, OriginId = tom.UserId, UserId = sarah.UserId, NotificationType = NotificationType.Commented,
                        Timestamp = DateTime.UtcNow.ToString("o"), PostId = post.Id, EntityId = post.Id, Title = "Tom Baker commented #" + Array.IndexOf(postIds, post.Id),
                        NotificationEntityType = PushNotificationEntityType.Post
                    });
            }
        }

        static Guid[] Posts(AppSession app)
        {
            lock (app.Store)
                return app.Store.Organisations[0].Posts.Select(p => p.Id).ToArray();
        }

        static void ClearCache(AppSession app)
        {
            // The count is taken before clearing, so the wait below proves that a new GetChanges
            // was made afterwards.
            var syncs = Count(app, "POST sync/GetChanges");
            app.Send("menu").Do("tap Settings", "[Clear cache]");
            app.Do("tap Clear cache", "Timeline will take a while to load");
            app.Do("answer OK", "Progress");
            // Fails if no new sync reaches the server within 30 seconds.
            Assert.True(SpinWait.SpinUntil(() => Count(app, "POST sync/GetChanges") > syncs, 30000));
            app.Do("tap Back", "Add an observation");
        }

        [Fact]
        public void NotificationsOfAnotherDevicesCommentsArriveBySyncAndAreOpenedDeletedAndCleared()
        {
            using (var app = new AppSession().SignIn())
            {
                var posts = Posts(app);
                // Two drafts are created, and the timeline numbers their rows 1 and 2.
                for (var i = 1; i <= 2; i++)
                {
                    app.Send("menu").Do("tap Create observation", "created a draft post");
                    app.Do("back", i + ". SG | Sarah Green created a draft post");
                }
                SpinWait.SpinUntil(() => Posts(app).Length == posts.Length + 2, 30000);
                // Except leaves only the two posts created above, so earlier posts get no
                // comments.
                CommentOn(app, Posts(app).Except(posts).ToArray());
                // Clearing the cache makes the app sync again, and that sync brings the new
                // notifications.
                ClearCache(app);

                app.Send("menu").Do("tap Notifications", "Tom Baker commented #0 | [image]", "Tom Baker commented #1 | [image]");
                app.Do("row 1", "toolbar [Edit]");
                // After going back, the list must still show a second notification row.
                app.Send("back").WaitFor("2. Tom Baker commented #");
                app.Send("tap image");
                // Tapping a row's image removes that notification, leaving only the row numbered
                // 1.
                Assert.True(SpinWait.SpinUntil(() => app.Screen.Contains("1. Tom Baker commented #") && !app.Screen.Contains("2. Tom"), 10000));
                app.Do("tap Clear all", "New notifications");
                // After Clear all, no notification from the commenter may remain on screen.
                Assert.DoesNotContain("Tom Baker", app.Screen);
            }
        }

        [Fact]
        public void WithExperimentalFeaturesOnTheNextStartListensAndAnotherDevicesChangeArrivesAtOnce()
        {
            using (var app = new AppSession().SignIn())
            {
                var posts = Posts(app);
                app.Send("menu").Do("tap Create observation", "created a draft post");
                app.Do("back", "Sarah Green created a draft post");
                SpinWait.SpinUntil(() => Posts(app).Length == posts.Length + 1, 30000);
                // Experimental features are on by default, and switching them off and on again
                // must not join the live channel while the app is running.
                app.Send("menu").Do("tap Settings", "(on) Enable Experimental Features");
                app.Do("toggle Enable Experimental Features", "(off) Enable Experimental Features");
                app.Do("toggle Enable Experimental Features", "(on) Enable Experimental Features");
                Assert.Equal(0, Count(app, "signalr JoinGroup"));

                // The setting takes effect only after a restart and a PIN sign-in.
                app.Restart().Do("tap SG", "Enter PIN");
                app.Send("type UserPin = 1234").Do("tap Login", "(menu)");
                app.Send("menu").Do("tap Notifications", "toolbar [Clear all]");
                // After the restart the app joins the live channel exactly once.
                Assert.True(SpinWait.SpinUntil(() => Count(app, "signalr JoinGroup") == 1, 30000));
                // The sync count is taken before the comment is made, so an unchanged count shows
                // that the notification arrived over the live channel and not through a sync.
                var syncs = Count(app, "POST sync/GetChanges");
                CommentOn(app, Posts(app).Except(posts).ToArray());

                app.WaitFor("Tom Baker commented #0");
                Assert.Equal(syncs, Count(app, "POST sync/GetChanges"));
            }
        }

        [Fact]
        public void ReportsAndNurseryManagementSignOnToThePortalAndShowItAtTheirHash()
        {
            using (var app = new AppSession().SignIn())
            {
                // Each portal page opens the web portal at the organisation's path, with its own
                // hash.
                app.Send("menu").Do("tap Nursery management", "/portal/littleacornsnursery/#home)");
                app.Send("menu").Do("tap Help", "(web ");
                app.Send("menu").Do("tap Reports", "/portal/littleacornsnursery/#compilereports)");

                // Help sits between the two portal pages, and after all three there is exactly one
                // portal sign-on for each of the two roles.
                Assert.Equal(1, Count(app, "POST portal/webapi/api/Account/LoginFromTokenGuid AdminSchool"));
                Assert.Equal(1, Count(app, "POST portal/webapi/api/Account/LoginFromTokenGuid Teacher"));
            }
        }

        [Fact]
        public void OfflineReportsShowTheNoInternetMessage()
        {
            // SignIn and then SignInOffline are chained, so the Reports tap is made with the app
            // offline.
            using (var app = new AppSession().SignIn().SignInOffline())
            {
                app.Send("menu").Do("tap Reports", "** alert: Oops", "No internet");
            }
        }

        [Fact]
        public void SettingsAreKeptAndClearCacheSyncsEverythingAgain()
        {
            using (var app = new AppSession().SignIn())
            {
                // The defaults are experimental features on and diagnostic features off, and only
                // the diagnostic setting is changed.
                app.Send("menu").Do("tap Settings", "(on) Enable Experimental Features", "(off) Enable Diagnostic Features");
                app.Do("toggle Enable Diagnostic Features", "(on) Enable Diagnostic Features");
                app.Do("tap Back", "Add an observation");

                // Clearing the cache resyncs the data but keeps both settings as they were left.
                ClearCache(app);
                app.Send("menu").Do("tap Settings", "(on) Enable Experimental Features", "(on) Enable Diagnostic Features");
            }
        }

        [Fact]
        public void AvatarColourIsKeptOnTheServer()
        {
            using (var app = new AppSession().SignIn())
            {
                app.Send("menu").Do("tap SG", "Select background colour", "[#FFD52F31]");
                app.Do("tap #FFD52F31", "Add an observation");

                // The stored colour is lower-case and has no alpha part, so "#FFD52F31" is kept as
                // "#d52f31".
                SpinWait.SpinUntil(() => Count(app, "PUT user/avatarBackgroundColor/{color}") == 1, 10000);
                lock (app.Store)
                    Assert.Equal("#d52f31", app.Store.Organisations[0].Employees.First(e => e.FirstName == "Sarah").AvatarBackgroundColor);
            }
        }

        [Fact]
        public void HelpShowsTheHelpSite()
        {
            using (var app = new AppSession().SignIn())
                app.Send("menu").Do("tap Help", "(web http://help.learning-portal.example/)");
        }

        [Fact]
        public void AboutShowsTheDeviceAndUserAndTheCreditsAndCrashesWhenAskedSevenTimesAndTheNextStartAsksToSendTheReport()
        {
            using (var app = new AppSession().SignIn())
            {
                app.Send("menu").Do("tap About", "Little Acorns Nursery", "/portal/littleacornsnursery/", "Username: sarah.green@nursery.test", "App Version: 1.0.0");
                app.Do("tap image", "** alert: About");
                app.Send("answer OK");
                // Six taps on the version line bring no prompt, and the seventh asks whether to
                // crash.
                for (var i = 0; i < 6; i++)
                    app.Send("tap App Version");
                Assert.DoesNotContain("deliberately crash", app.Screen);
                app.Do("tap App Version", "Do you want to deliberately crash this app?");
                app.Send("answer OK");

                // The crash is looked for in the app's output, together with the message naming
                // the About screen as its cause.
                SpinWait.SpinUntil(() => app.Output.Contains("DeliberateCrashException"), 10000);
                Assert.Contains("Deliberate crash invoked via Info screen", app.Output);

                // The next start asks whether to send the crash report, and goes on once answered.
                app.Restart().Do("show", "Crash detected. Send anonymous crash report?", "[Send] [Always Send] [Don't Send]");
                // Answering Send lets start-up go on to the staff picker.
                app.Do("answer Send", "SG");
            }
        }

        [Fact]
        public void DiagnosticsShowTheAddressesAndChangeIdsAndTheAdvancedTestsPassAgainstTheServer()
        {
            using (var app = new AppSession().SignIn())
            {
                app.Send("menu").Do("tap About", "[Diagnostics]");
                string last;
                // The newest change id in the store must show as both the remote and the local id,
                // which means the device is fully synced.
                lock (app.Store)
                    last = app.Store.Organisations[0].Changes.Last().ChangeId;
                app.Do("tap Diagnostics", "/api/", "Connected!", "Last remote change ID: " + last, "Last local change ID: " + last, "Posts on device: ", "Tasks in queue: 0");

                // Do returns the screen text, which is kept so each endpoint's result line can be
                // checked.
                var results = app.Do("tap Start Advanced Diagnostic Tests", "Speed Test");
                Assert.Contains("/ping endpoint |", results);
                // A passing line reads endpoint, time, "ms", "Pass", as in "organisation/my
                // endpoint | 12.3 | ms | Pass".
                Assert.Matches(@"organisation/my endpoint \| [\d.]+ \| ms \| Pass", results);
                Assert.Matches(@"sync/changes/\{0\}/100 endpoint \| [\d.]+ \| ms \| Pass", results);
            }
        }

        [Fact]
        public void FailedWriteIsListedWithItsErrorAndRetryAllSendsItAgain()
        {
            using (var app = new AppSession().SignIn())
            {
                app.Send("menu").Do("tap Create observation", "created a draft post");
                Capture.Mobile.Shared.ReadModels.MemberSummary noah;
                lock (app.Store)
                {
                    // Removing the member from the server makes tagging that child fail with
                    // Member.NotFound.
                    var members = app.Store.Organisations[0].Members;
                    noah = members.First(m => m.ForeName == "Noah");
                    members.Remove(noah);
                }
                app.Do("tap Tag a child", "Key Children");
                app.Do("toggle Noah Jones", "(on) Noah Jones");
                app.Do("tap Done", "Tag a child (1)");
                // At least one attempt must reach the server before the failure is looked for in
                // Diagnostics.
                Assert.True(SpinWait.SpinUntil(() => Count(app, "POST post/{id}/members/{mid}") > 0, 30000));

                app.Send("menu").Do("tap About", "[Diagnostics]");
                app.Do("tap Diagnostics", "Failed tasks: 1");
                // The failed task is listed by its route template, and opening it shows the
                // server's error.
                app.Do("tap Failed tasks: 1", "post/{0}/members/{1}");
                app.Do("tap post/{0}/members/{1}", "Member.NotFound");
                app.Send("back").WaitFor("Retry All Tasks?");
                // The attempt count is taken before the member is put back, so the wait below
                // proves a new attempt was made.
                var tries = Count(app, "POST post/{id}/members/{mid}");
                // With the member restored, the retried call can succeed.
                lock (app.Store)
                    app.Store.Organisations[0].Members.Add(noah);
                app.Do("tap Retry All Tasks?", "Do you want to retry the failed tasks?");
                app.Send("answer Yes");

                Assert.True(SpinWait.SpinUntil(() => Count(app, "POST post/{id}/members/{mid}") > tries, 30000));
                lock (app.Store)
                    Assert.Contains(app.Store.Organisations[0].Posts, p => p.Members.ContainsKey(noah.Id));
            }
        }

        [Fact]
        public void AdminResetsThePinsSoTheNextSignInSetsANewOne()
        {
            using (var app = new AppSession().SignIn())
            {
                app.Send("menu").Do("tap Admin", "Reset Pins");
                app.Send("tap Reset Pins");

                // The wait ends after four reset calls or 20 seconds, and the assertions below
                // check the outcome.
                SpinWait.SpinUntil(() => Count(app, "POST account/ResetPin/{id}") == 4, 20000);
                lock (app.Store)
                {
                    Assert.Empty(app.Store.Pins);
                    Assert.DoesNotContain(app.Store.Organisations[0].Employees, e => e.PINSet);
                }
                app.Send("menu").Do("tap Logout", "SG");
                app.Do("tap SG", "PIN number");
                // The next sign-in asks for a new PIN, and it becomes the only PIN the server
                // holds.
                app.Send("type UserPin = 5678").Do("tap Confirm PIN", "(menu)");
                lock (app.Store)
                    Assert.Equal(new[] { "5678" }, app.Store.Pins.Values);
            }
        }
    }
}
