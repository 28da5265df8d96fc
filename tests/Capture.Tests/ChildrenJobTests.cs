using System;
using System.IO;
using System.Linq;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Xunit;

namespace Capture.Tests
{
    /// <summary>Key children, a child's profile, the daily diary and its entries, attendance.</summary>
    public class ChildrenJobTests
    {
        /// <summary>
        /// Opens a child's profile from the key children list and returns the same session for
        /// chaining; a room is picked first when the child is not among the signed-in staff's key
        /// children, and "Special Requirements" confirms that the profile has loaded.
        /// </summary>
        static AppSession Profile(AppSession app, string child, string room = null)
        {
            app.Do("menu", "My Key Children");
            app.Do("tap My Key Children", "Search by class");
            if (room != null)
                app.Do("pick " + room, child);
            app.Do("tap " + child, "Special Requirements");
            return app;
        }

        /// <summary>
        /// Signs in as the default staff member and opens Olivia's diary, waiting for the empty-day
        /// text, so it needs a day with no seeded entries.
        /// </summary>
        static void Diary(AppSession app) => Profile(app.SignIn(), "Olivia Smith").Do("tap View Diary", "No Entries for");

        /// <summary>
        /// First throws if no member named Olivia is seeded; the Monitor lock is re-entrant, so
        /// callers already holding the Store lock can call this.
        /// </summary>
        static Guid Olivia(AppSession app)
        {
            lock (app.Store)
                return app.Store.Organisations[0].Members.First(m => m.ForeName == "Olivia").Id;
        }

        [Fact]
        public void MyKeyChildrenListsTheSignedInStaffsChildrenAndAnotherRoomsOnSearch()
        {
            using (var app = new AppSession())
            {
                app.SignIn().Do("menu", "My Key Children");
                var screen = app.Do("tap My Key Children", "Olivia Smith", "Noah Jones");
                Assert.DoesNotContain("Amelia Taylor", screen);
                Assert.DoesNotContain("No key children added", screen);
                // The report link is printed as a URL for the organisation's portal, and the wait
                // matches its end, including the closing parenthesis.
                app.Do("tap Reports", "/portal/littleacornsnursery/#compilereports)");
                app.Do("back", "Olivia Smith", "Noah Jones");

                // Picking another class lists its children even though they are not the signed-in
                // staff member's key children.
                app.Do("pick Sunshine Room", "Amelia Taylor", "George Wilson");
                app.Do("tap Amelia Taylor", "Amelia Taylor", "23rd November 2021");
            }
        }

        [Fact]
        public void StaffWithNoKeyChildrenSeeTheEmptyStateAndAProfileWithRestrictedDiaryAccess()
        {
            using (var app = new AppSession())
            {
                // PS has no key children, and their view of any child's profile is restricted.
                app.SignIn("PS").Do("menu", "My Key Children");
                app.Do("tap My Key Children", "No key children added");

                app.Do("pick Rainbow Room", "Olivia Smith");
                app.Do("tap Olivia Smith", "Restricted access");
                app.Send("tap Sleep").Do("tap View Diary", "No Entries for");
                // Output holds everything printed this run, so this shows that tapping Sleep in
                // the restricted profile never opened the entry form with its Duration field.
                Assert.DoesNotContain("{Duration}", app.Output);
            }
        }

        [Fact]
        public void ChildsProfileShowsAgeBirthDateAndOpensTheTimelineTheDiaryAndANewEntry()
        {
            using (var app = new AppSession())
            {
                var now = DateTime.UtcNow;
                var profile = Profile(app.SignIn(), "Olivia Smith").WaitFor("14th March 2022", "Arrived | Changed");
                // Counts whole months from March 2022 by month number alone; for example, in June
                // 2025 this gives 6 - 3 + 12 * 3 = 39 Months.
                Assert.Contains($"{now.Month - 3 + 12 * (now.Year - 2022)} Months", profile);
                Assert.Contains("No special requirements listed", profile);
                Assert.DoesNotContain("Restricted access", profile);

                app.Do("tap Sleep", "{Duration}", "[Done]");
                app.Do("back", "[View Diary]");
                app.Do("tap View Diary", "No Entries for");
                app.Do("back", "[View Observations]");
                app.Do("tap View Observations", "Olivia Smith's Posts");
            }
        }

        [Fact]
        public void DiaryListsTheDaysEntriesFromTheServerMovesByDayAndOpensAnAttachment()
        {
            using (var app = new AppSession())
            {
                // Seeds a general entry for today, with an attachment from the organisation's
                // second document, and an arrival entry for yesterday, so each day shows different
                // text.
                var olivia = Olivia(app);
                lock (app.Store)
                {
                    var store = app.Store;
                    var menu = store.Organisations[0].Documents[1].Artifact;
                    store.Organisations[0].Diary.Add(new DiaryGeneralEntry { Id = Guid.NewGuid(), OrganisationMemberId = olivia, DateRecorded = DateTime.UtcNow, Description = "Read the weekly menu", Attachments = { menu } });
                    store.Organisations[0].Diary.Add(new DiaryArrivalEntry { Id = Guid.NewGuid(), OrganisationMemberId = olivia, DateRecorded = DateTime.UtcNow.AddDays(-1) });
                }
                // A teacher reads the diary: no entry tiles and no edit icons, so the one tappable view in the row is the attachment.
                Profile(app.SignIn("PS"), "Olivia Smith", "Rainbow Room").Do("tap View Diary", "Read the weekly menu");
                Assert.DoesNotContain("Arrived at", app.Screen);
                Assert.DoesNotContain("Arrived | Changed", app.Screen);
                // The server logs the routes it served, so this confirms that the diary was
                // fetched by date range.
                lock (app.Store)
                    Assert.Contains("GET diary/{m}/entries/dateRange", app.Store.Served);

                // « moves back one day, where only yesterday's arrival shows.
                app.Do("tap «", "Arrived at");
                Assert.DoesNotContain("Read the weekly menu", app.Screen);
                app.Do("tap »", "Read the weekly menu");
                // Once back on today, the forward button is disabled, and tapping it again leaves
                // the screen on today.
                Assert.Contains("[»] (disabled)", app.Do("tap »", "Read the weekly menu"));

                // Takes the first bracketed label in the entry's row and taps it with the "1. "
                // row prefix, which opens the attachment.
                var row = app.Screen.Split('\n').First(l => l.Contains("Read the weekly menu"));
                app.Do("tap 1. " + row.Split('[', ']')[1], "[open] http://");
                Assert.Contains("/files/menu.txt", app.Output);
            }
        }

        [Fact]
        public void DiaryOfflineShowsTheNoInternetMessage()
        {
            // SignInOffline restarts the host in a network namespace with no interface, so the
            // diary cannot load and must show the alert.
            using (var app = new AppSession().SignIn().SignInOffline())
            {
                Profile(app, "Olivia Smith").Do("tap View Diary", "** alert: No internet", "Please check your internet connection.");
            }
        }

        [Fact]
        public void EachEntryTypeIsAddedOnTheServerAndInTheDiaryThenOneEditedAndOneDeleted()
        {
            using (var app = new AppSession())
            {
                // The picture goes into the pick folder so that the gallery pick later finds
                // a.png.
                File.WriteAllBytes(Path.Combine(app.PickDir, "a.png"), AppSession.Png);
                DiaryGeneralEntry painted;
                lock (app.Store)
                    app.Store.Organisations[0].Diary.Add(painted = new DiaryGeneralEntry { Id = Guid.NewGuid(), OrganisationMemberId = Olivia(app), DateRecorded = DateTime.UtcNow.AddMinutes(-1),
                        Description = "Painting", Attachments = { app.Store.Organisations[0].Documents[1].Artifact } });
                Profile(app.SignIn(), "Olivia Smith").Do("tap View Diary", "Painting");
                // Opens a tile's form, sends the fill commands without waiting, saves, dismisses
                // the confirmation and waits for the day navigation to return.
                void Add(string tile, string saved, params string[] fill)
                {
                    app.Do("tap " + tile, "[Done]");
                    foreach (var command in fill)
                        app.Send(command);
                    app.Do("tap Done", saved + " entry saved successfully.");
                    app.Do("answer OK", "[«]");
                }
                Add("Arrived", "Arrival");
                Add("Changed", "Nappy change", "pick Wet");
                Add("Food", "Food", "pick Some", "type BorderedEditor = enjoyed the soup");
                // A duration of 75 appears in the diary as "1 hours 15 minutes".
                Add("Sleep", "Sleep", "type Duration = 75");
                Add("Departed", "Departure");
                app.Do("tap Update", "[Done]");
                app.Send("type BorderedEditor = Painted a rainbow");
                app.Do("tap Pick Photo from Gallery", "a.png");
                app.Do("tap Done", "Update saved successfully.");
                var diary = app.Do("answer OK", "Painted a rainbow", "Departed at", "Wet", "ate some food", "slept for 1 hours 15 minutes");
                Assert.Contains("Arrived at", diary);
                lock (app.Store)
                    Assert.Equal(7, app.Store.Organisations[0].Diary.Count(d => d.OrganisationMemberId == Olivia(app)));
                // The photo can reach the server after the save message, so this polls the Store
                // instead of asserting at once.
                app.Until(() => app.Store.Organisations[0].Diary.OfType<DiaryGeneralEntry>().Single(d => d.Description == "Painted a rainbow").Attachments.Count == 1);

                // Rows are numbered on screen; the wait on "Painting" confirms that the fourth row
                // opened the seeded entry with its menu.txt attachment.
                app.Do("tap 4. image", "Painting", "menu.txt", "[Delete]");
                app.Do("tap image", "[open] http://");
                app.Send("tap X");
                app.Do("tap Done", "Update saved successfully.");
                app.Do("answer OK", "[«]");
                lock (app.Store)
                    Assert.Empty(painted.Attachments);

                // The sixth row is the nappy entry; its state is changed from Wet to Soiled and
                // checked on the server.
                app.Do("tap 6. image", "Nappy Change", "[Delete]");
                app.Send("pick Soiled");
                app.Do("tap Done", "saved successfully.");
                app.Do("answer OK", "Soiled");
                lock (app.Store)
                    Assert.Equal(DiaryNappyState.Soiled, app.Store.Organisations[0].Diary.OfType<DiaryNappyEntry>().Single().NappyState);

                app.Do("tap 5. image", "Arrival", "[Delete]");
                app.Do("tap Delete", "Are you sure you want to delete this entry?");
                app.Do("answer Yes", "[«]");
                // the diary shows its old list until it has loaded the day again
                app.WaitFor("Departed at");
                Assert.True(System.Threading.SpinWait.SpinUntil(() => !app.Screen.Contains("Arrived at"), 30000), app.Screen);
                lock (app.Store)
                    Assert.True(app.Store.Organisations[0].Diary.OfType<DiaryArrivalEntry>().Single().IsDeleted);
            }
        }

        [Fact]
        public void AnEntryWithoutItsRequiredValueShowsTheMessageAndSendsNothing()
        {
            using (var app = new AppSession())
            {
                Diary(app);
                // For each tile, Done without the required value shows an alert, OK returns to the
                // form, and back returns to the diary.
                foreach (var (tile, message) in new[] { ("Changed", "Please select the nappy state."), ("Food", "Please select the food quantity."),
                    ("Update", "Please enter a description."), ("Sleep", "Please enter the sleep duration.") })
                {
                    app.Do("tap " + tile, "[Done]");
                    app.Do("tap Done", "** alert: Attention", message);
                    app.Do("answer OK", "[Done]");
                    app.Do("back", "[«]");
                }
                lock (app.Store)
                {
                    Assert.Empty(app.Store.Organisations[0].Diary);
                    // Nothing was stored and no diary POST was served, so the checks run before
                    // any request is sent.
                    Assert.DoesNotContain(app.Store.Served, r => r.StartsWith("POST diary"));
                }
            }
        }

        [Fact]
        public void AttendanceFromTheMenuMarksArrivalsThenDeparturesOfTheRoom()
        {
            using (var app = new AppSession())
            {
                app.SignIn().Do("menu", "Attendance");
                app.Do("tap Attendance", "Select Room", "Sunshine Room");
                var room = app.Do("tap Sunshine Room", "Olivia Smith", "Amelia Taylor", "George Wilson");
                // The Sunshine Room has four children, each first shown as Due.
                Assert.Equal(4, room.Split('\n').Count(l => l.Trim() == "Due"));

                // Tapping Due marks a child arrived; the Departing tab later shows that child was
                // Olivia.
                app.Do("tap Due", "Arrived");
                app.Do("swipe Noah Jones", "Not Attending Today");
                app.Do("pick Holiday", "Noah Jones\nHoliday");
                // Departing lists only children who are present: Olivia, not Noah on holiday and
                // not Amelia, who is still due.
                var departing = app.Do("tap Departing", "Present");
                Assert.Contains("Olivia Smith", departing);
                Assert.DoesNotContain("Noah Jones", departing);
                Assert.DoesNotContain("Amelia Taylor", departing);

                app.Do("tap Present", "Departed");
                // Noah's holiday keeps him on the Arriving tab.
                Assert.Contains("Noah Jones", app.Do("tap Arriving", "Arrived", "Noah Jones"));

                // a mark holds when another class is picked and then this one again
                app.Do("tap Due", "Amelia Taylor\nArrived");
                // The Rainbow Room has no members here, so an alert appears and is dismissed with
                // OK before switching back.
                app.Do("pick Rainbow Room", "No members");
                app.Send("answer OK").Do("pick Sunshine Room", "Amelia Taylor\nArrived");
            }
        }
    }
}
