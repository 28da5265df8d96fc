/*
 * Tests that drive the app through the SMS, email and documents screens by sending text commands
 * to an AppSession and checking the screen it returns. They then read the first organisation's
 * sent SMS and email lists from the session's store to confirm what the send actually recorded.
 * Each test signs in inside a using block, so the session is disposed when the test ends. Tag
 * wraps the open, pick and close steps that every recipient picker shares.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Capture.Tests
{
    public class SmsEmailDocumentsJobTests
    {
        /// <summary>
        /// Opens the picker behind the given row, taps each name in order, then closes it with
        /// Done. A name tapped twice is toggled back off, so "All" followed by "None" leaves nobody
        /// tagged.
        /// </summary>
        static void Tag(AppSession app, string row, params string[] names)
        {
            app.Do("tap " + row, "toolbar [Done]");
            foreach (var name in names)
                app.Send("tap " + name);
            app.Do("tap Done", "toolbar [Send]");
        }

        [Fact]
        public void SmsToARoomAndAStaffMemberIsSentAndNamesTheDoNotDisturbNumbers()
        {
            using (var app = new AppSession().SignIn())
            {
                app.Send("menu").Do("tap SMS", "Rainbow Room");
                app.Send("pick Rainbow Room");
                Tag(app, "Tag a child", "All");
                // opened again, the list still toggles a child at each tap
                app.Do("tap Tag a child", "(on) Noah Jones");
                app.Do("tap Noah Jones", "(off) Noah Jones");
                app.Do("tap Noah Jones", "(on) Noah Jones");
                app.Do("tap Done", "toolbar [Send]");
                Tag(app, "Tag staff", "Tom Baker");
                app.Send("type txtmessage = Hello parents");

                // The send succeeds but still shows the do-not-disturb notice, which names Noah
                // Jones.
                app.Do("tap Send", "registered under TRAI DND registry.", "Noah Jones");
                lock (app.Store)
                {
                    // Single fails unless exactly one SMS was recorded. The recipient numbers are
                    // read back as plain strings.
                    var to = app.Store.Organisations[0].SentSms.Single()["To"].Select(n => (string)n);
                    // Assert.Equal on sequences also checks order, so the two numbers must be the
                    // only recipients and must appear in this sequence.
                    Assert.Equal(new[] { "+447700900000", "+447700900010" }, to);
                }
            }
        }

        [Fact]
        public void SendChecksRefuseMissingFieldsAndRecipientsAndNameInvalidNumbers()
        {
            using (var app = new AppSession().SignIn())
            {
                app.Send("menu").Do("tap SMS", "Rainbow Room");
                // With no room or message chosen, Send stops at a Required alert, which is
                // answered before the test goes on.
                app.Do("tap Send", "** alert: Required");
                app.Send("answer OK").Send("pick Sunshine Room");
                // "All" then "None" leaves the message with no recipients, which triggers the
                // "select students or teachers" refusal.
                Tag(app, "Tag a child", "All", "None");
                app.Send("type txtmessage = Hello");
                app.Do("tap Send", "Please select students or teachers.");
                app.Send("answer OK");
                Tag(app, "Tag a child", "All");
                // The invalid-number warning names George Wilson, yet one SMS is still recorded,
                // and its text must not mention Amelia.
                app.Do("tap Send", "Parent Phone numbers of following children are invalid.", "George Wilson");
                lock (app.Store)
                    Assert.DoesNotContain("Amelia", app.Store.Organisations[0].SentSms.Single().ToString());

                app.Send("answer OK").Send("menu").Do("tap Email", "Tag staff");
                // An email with no fields filled is refused, and nothing is added to SentEmails.
                app.Do("tap Send", "Please fill in the required fields.");
                lock (app.Store)
                    Assert.Empty(app.Store.Organisations[0].SentEmails);
            }
        }

        [Fact]
        public void EmailFromTheMenuWithAnAttachmentReachesTheServer()
        {
            using (var app = new AppSession().SignIn())
            {
                // The file is written into the session's pick folder before Browse, so the picker
                // can list it.
                File.WriteAllText(Path.Combine(app.PickDir, "dates.txt"), "term dates");
                app.Send("menu").Do("tap Email", "Tag staff");
                app.Send("pick Sunshine Room");
                Tag(app, "Tag a child", "All");
                app.Send("type Subject = Trip").Send("type txtbody = Trip on Friday");
                app.Do("tap Browse", "dates.txt");

                app.Do("tap Send", "Email sent successfully..!");
                lock (app.Store)
                {
                    var sent = app.Store.Organisations[0].SentEmails.Single();
                    Assert.Equal(new[] { "laura.taylor@parents.test", "james.wilson@parents.test" }, sent["To"].Select(a => (string)a));
                    // The uploaded bytes are decoded as UTF-8 and must equal the file's contents
                    // exactly.
                    Assert.Equal("term dates", System.Text.Encoding.UTF8.GetString((byte[])sent["Request"]["upload"][0]));
                }
            }
        }

        [Fact]
        public void DocumentsOfflineShowTheNoInternetMessage()
        {
            using (var app = new AppSession().SignIn().SignInOffline())
            {
                app.Send("menu").Do("tap Documents", "** alert: No internet");
            }
        }

        [Fact]
        public void DocumentOpensAndItsAttachmentIsDownloadedIntoTheDownloadFolder()
        {
            using (var app = new AppSession().SignIn())
            {
                app.Send("menu").Do("tap Documents", "Weekly menu", "Parent handbook");
                app.Do("tap Parent handbook", "Opening hours and what to bring");

                app.Send("tap parent-handbook.txt");
                // The wait gives up after 30000 ms without failing. A missing "[open]" line then
                // shows up as an empty match and failed assertions below.
                SpinWait.SpinUntil(() => app.Output.Contains("[open] "), 30000);
                var opened = Regex.Match(app.Output, @"\[open\] file://(\S+)").Groups[1].Value;
                // The opened file's parent folder must be named Download.
                Assert.Equal("Download", Path.GetFileName(Path.GetDirectoryName(opened)));
                Assert.StartsWith("Little Acorns Nursery - parent handbook", File.ReadAllText(opened));
            }
        }
    }
}
