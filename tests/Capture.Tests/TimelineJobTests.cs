/*
 * Tests the observation timeline against posts seeded into the session's store, sometimes adding
 * copies of those posts before sign-in. They cover the first page and the paged load on scroll,
 * likes, a post's page with its media and linked post, comments with the length rule, and
 * converting or dismissing parent posts. They also cover pull sync after the store is changed as
 * if by another device. Server-side effects are confirmed by polling the store with Until or by
 * reading it under its lock.
 */
using System;
using System.Linq;
using System.Threading;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using CaptureApi;
using Xunit;

namespace Capture.Tests
{
    /// <summary>The observation timeline, likes, a post's page, comments, parent posts and pull sync (seeded posts).</summary>
    public class TimelineJobTests
    {
        const string Park = "Olivia climbed the big slide", Painting = "Olivia printed circles", Tower = "Amelia built a tower";

        /// <summary>
        /// The tests work only with the first organisation in the store.
        /// </summary>
        static Org Org(AppSession app) => app.Store.Organisations[0];

        /// <summary>
        /// Finds a post by the start of its notes. First throws if no post matches, so a renamed
        /// seed fails loudly here.
        /// </summary>
        static PostDetail Post(AppSession app, string notes) => Org(app).Posts.First(p => p.Notes.StartsWith(notes));

        /// <summary>A copy of a seeded post under a new id, notes and date, as another device would have written it.</summary>
        static PostDetail Copy(AppSession app, string notes, string newNotes, DateTime created)
        {
            // A JSON round trip produces a separate object, so changing the copy below leaves the
            // seeded post untouched.
            var post = Newtonsoft.Json.JsonConvert.DeserializeObject<PostDetail>(Newtonsoft.Json.JsonConvert.SerializeObject(Post(app, notes)));
            (post.Id, post.Notes, post.DateCreated) = (Guid.NewGuid(), newNotes, created);
            return post;
        }

        [Fact]
        public void TimelineShowsTheVisiblePostsNewestFirstTenThenMoreAsItScrollsAndFiltersThePendingParentPosts()
        {
            using (var app = new AppSession())
            {
                lock (app.Store)
                    for (var i = 1; i <= 12; i++)
                        Org(app).Posts.Add(Copy(app, Tower, "Older tower " + i, new DateTime(2026, 11, 1).AddDays(-i)));
                // the first load takes the newest ten from the server, Leo's draft among them
                var screen = app.SignIn().WaitFor("1 pending posts", "9. ");

                // The three seeded posts must appear newest first: Park, then Painting, then
                // Tower.
                Assert.True(screen.IndexOf(Park) < screen.IndexOf(Painting) && screen.IndexOf(Painting) < screen.IndexOf(Tower));
                Assert.Contains("Tom Baker shared an observation about Amelia Taylor", screen);
                Assert.Contains("Emma Smith created a private observation about Olivia Smith", screen);
                // The first page stops short of row 10, and the rows past it come only from the
                // paged request after scrolling.
                Assert.DoesNotContain("10. ", screen);
                // but the draft is Leo's alone
                Assert.DoesNotContain("George poured sand", screen);

                // After the scroll the list reaches row 15, with the oldest copy shown.
                Assert.Contains("15. ", app.Do("scroll", "Older tower 12"));
                lock (app.Store)
                    Assert.Contains("GET organisation/listpagedposts", app.Store.Served);

                app.Send("tap 1 pending posts");
                // The pending list must show Emma Smith's post and no second row.
                app.Until(() => app.Screen.Contains("Emma Smith created") && !app.Screen.Contains("2. "));
            }
        }

        [Fact]
        public void LikeTogglesThisUsersLikeOnTheServer()
        {
            using (var app = new AppSession())
            {
                app.SignIn().WaitFor("1 likes");
                // The like is expected to add the first employee's user id, so that id is read
                // before tapping.
                var user = Org(app).Employees[0].UserId;

                // Each tap flips the count by one. It goes from 1 to 2 and back, and the store's
                // UserLikes is checked after each tap.
                app.Do("tap Like", "2 likes");
                app.Until(() => Post(app, Painting).UserLikes.Contains(user));
                app.Do("tap Like", "1 likes");
                app.Until(() => !Post(app, Painting).UserLikes.Contains(user));
            }
        }

        [Fact]
        public void PostPageShowsThePostItsImageFullScreenItsVideoAndItsLinkedPost()
        {
            using (var app = new AppSession())
            {
                app.SignIn().WaitFor(Tower);
                // The Tower post's page must show its title, its activity, the development text
                // and the comments together.
                var screen = app.Do("row 3", "Tower of blocks", "Count the blocks together", "Uses tools such as scissors and pencils", "Expected", "Lovely concentration!", "after lunch");
                // Sarah may edit her own comment, not Priya's on Tom's post
                Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "^Edit$", System.Text.RegularExpressions.RegexOptions.Multiline));
                app.Do("row 1", "[CachedImage]");
                app.Do("back", "Tower of blocks");
                app.Do("back", Painting);

                app.Do("row 2", "Painting with sponges", "Linked Observations:", Tower);
                // The video row shows the video's server URL. Only the start of the URL and the
                // file path are checked, because the host part varies.
                app.Do("row 1", "(video http://", "/files/painting.mp4)");
                app.Do("back", "Linked Observations:");
                app.Do("tap " + Tower, "Tower of blocks");
            }
        }

        [Fact]
        public void CommentsAreAddedEditedAndDeletedAndTheLengthRuleHoldsThemBack()
        {
            using (var app = new AppSession())
            {
                // Tom made the post, so he may edit every comment on it
                app.SignIn("TB").WaitFor(Tower);
                app.Do("row 1", "Lovely concentration!");
                // A lambda, so each call reads the current comment list from the store rather than
                // a snapshot.
                var comments = () => Post(app, Tower).Comments;

                app.Send("type BorderedEditor = Great counting");
                app.Do("tap button", "Great counting");
                app.Until(() => comments().Any(c => c.Body == "Great counting"));

                // One value is only spaces and a non-breaking space, and the other is 1501
                // characters, one over the limit. Both must be refused with the same message.
                foreach (var refused in new[] { "  \u00a0 ", new string('a', 1501) })
                {
                    app.Send("type 0 = " + refused);
                    app.Do("tap button", "Max length cannot exceed 1500 characters");
                    app.Do("answer OK", "Great counting");
                    // The number after "type" matches the length of the text already in the field:
                    // 0 for an empty field, 4 or 1501 here for the refused text, and 21 for
                    // "Lovely concentration!" below. This clears the refused text.
                    app.Send("type " + refused.Length + " = ");
                }
                // The pause gives any send the refusals may have started time to reach the store
                // before the count is taken.
                Thread.Sleep(1000);
                lock (app.Store)
                    Assert.Equal(3, comments().Count);

                // the first comment's Edit (after the post's own) is on Sarah's comment
                app.Do("tap Edit #2", "Edit options");
                app.Do("answer Edit", "Lovely concentration!");
                app.Send("type 21 = Lovely concentration, Amelia!");
                app.Do("tap button", "Lovely concentration, Amelia!");
                app.Until(() => comments().Any(c => c.Body == "Lovely concentration, Amelia!"));

                app.Do("tap Edit #2", "Edit options");
                app.Send("answer Delete");
                app.Until(() => comments().Count == 2 && !app.Screen.Contains("Amelia!"));
            }
        }

        [Fact]
        public void ParentPostIsConvertedDismissedOrNeverConverted()
        {
            using (var app = new AppSession())
            {
                lock (app.Store)
                    Org(app).Posts.Add(Copy(app, Park, "Baking at home", new DateTime(2026, 12, 13)));
                app.SignIn().WaitFor("2 pending posts");

                app.Do("row 1", "Do you want to convert this post?", "Baking at home");
                // Dismiss keeps the post pending, so the count stays at 2.
                app.Do("tap Dismiss", "2 pending posts");
                app.Do("row 1", "Do you want to convert this post?");
                app.Do("tap Never convert post", "1 pending posts");
                // "Never convert post" drops the pending count to 1 and marks the post with the
                // deleted-by-credential-owner status on the server.
                app.Until(() => Post(app, "Baking").WorkflowStatus == PostWorkflowStatus.DeletedByCredentialOwnerWhenProxyPost);

                app.Do("row 2", "Do you want to convert this post?", Park);
                // Converting opens an entry prefilled with the post's title.
                app.Do("tap Convert to organisation post", "{BorderedEntry} Weekend at the park");
                app.Until(() => Post(app, Park).ConvertedToTeacher);
            }
        }

        [Fact]
        public void PullSyncBringsAnotherDevicesChangesToTheTimeline()
        {
            using (var app = new AppSession())
            {
                app.SignIn().WaitFor(Tower);
                lock (app.Store)
                {
                    // The copy is dated now, so it sorts to the top of the timeline.
                    var added = Copy(app, Painting, "Olivia sorted the shells", DateTime.UtcNow);
                    Org(app).Posts.Add(added);
                    // The new post and the retitled Tower post are each passed to Changed, which
                    // this test expects the pull below to return.
                    Org(app).Changed(added);
                    Post(app, Tower).Title = "Tallest tower yet";
                    Org(app).Changed(Post(app, Tower));
                }

                app.Do("pull", "1. PS | Priya Shah", "Olivia sorted the shells");
                Assert.Contains("Searching for changes, please wait ...", app.Output);
                // the changes, then the top posts again
                app.Until(() => app.Store.Served.SkipWhile(r => r != "POST sync/GetChanges").Contains("GET post/{id}"));
                // Row 4 opens the Tower post, which must now show the title set in the store.
                app.Do("row 4", "Tallest tower yet");
            }
        }
    }
}
