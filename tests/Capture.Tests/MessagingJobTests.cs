/*
 * End-to-end runs of the staff messaging screens against a test server. Each test signs in through
 * AppSession, drives the app with text commands, and waits for expected screen text. It then reads
 * the server's store to check what arrived. The running app uses the store at the same time, so
 * every read or change of it happens under lock(app.Store), and Until polls because sends complete
 * after the screen has moved on. The helpers open messaging, compose a message to one child's
 * parent, add a question of a given type, and return to a list through the side menu.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Xunit;

namespace Capture.Tests
{
    /// <summary>Staff messaging: the shell's lists, compose, read, reply, responses, back to the timeline.</summary>
    public class MessagingJobTests
    {
        /// <summary>
        /// Messaging opens on the inbox. Waiting for a known subject confirms the list has loaded
        /// before the test goes on.
        /// </summary>
        static AppSession Messaging()
        {
            var app = new AppSession().SignIn();
            app.Do("menu", "Messaging");
            app.Do("tap Messaging", "Staff meeting on Friday");
            return app;
        }

        /// <summary>
        /// Gives null instead of throwing when no message matches, so Until predicates can poll
        /// before a send lands. Subjects match exactly, and the tests expect a typed lower-case
        /// subject to be stored title-cased.
        /// </summary>
        static MessageDetail Message(AppSession app, string subject) => app.Store.Organisations[0].Messages.FirstOrDefault(m => m.SubjectText == subject);

        /// <summary>
        /// Lists are reached from the back-to-timeline screen, where list names are tap targets.
        /// texts holds what must appear after the tap.
        /// </summary>
        static void List(AppSession app, string name, params string[] texts)
        {
            app.Do("menu", "Back to timeline");
            app.Do("tap " + name, texts);
        }

        // A new message to Olivia's parent in Rainbow Room, with a subject and a body.
        static void Compose(AppSession app, string subject)
        {
            app.Do("tap plus_button.png", "Compose message");
            // Recipients are chosen through the member proxy search, first by class and then by
            // toggling one child. Done writes the chosen first name, followed by a semicolon, into
            // To.
            app.Do("tap To", "Member proxy");
            app.Do("answer Member proxy", "Search by class");
            app.Do("pick Rainbow Room", "Olivia Smith");
            app.Do("toggle Olivia Smith", "(on) Olivia Smith");
            app.Do("tap Done", "Olivia; ");
            // Send waits for no screen text, so the subject is typed without a check, unlike the
            // body below.
            app.Send("type Subject = " + subject);
            app.Do("type BorderedEditor = Please bring wellies.", "Please bring wellies.");
        }

        static void AddQuestion(AppSession app, string type, string text, params string[] choices)
        {
            app.Do("tap Add question", "Select Question Type");
            app.Do("answer " + type, "Add your question text");
            app.Send("type Add your question text = " + text);
            // Each choice goes into its own numbered editor, counting from 1. Question types
            // without choices pass none.
            for (int i = 0; i < choices.Length; i++)
                app.Send($"type BorderedEditor #{i + 1} = {choices[i]}");
            // Save returns to compose, where the question text shows under the preview.
            app.Do("tap Save", "[Preview]", text);
        }

        [Fact]
        public void ListsShowTheServersMessagesByAuthorAndState()
        {
            using (var app = Messaging())
            {
                // Messages deleted on the server must not reach the inbox.
                var inbox = app.WaitFor("Tom Baker", "Farm trip", "2 out of 2 recipients has replied");
                Assert.DoesNotContain("Deleted", inbox);
                lock (app.Store)
                {
                    // The added message reuses an existing message's recipients, so it reaches the
                    // same users.
                    var rota = Message(app, "Staff meeting on Friday");
                    app.Store.Organisations[0].Messages.Add(new MessageDetail
                    {
                        Id = Guid.NewGuid(), AuthorUserId = app.Store.Organisations[0].Employees[2].UserId, AuthorUserDisplayName = "Priya Shah", AuthorUserType = MessageUserType.Employee,
                        MessageType = MessageType.Message, SubjectText = "New rota", BodyText = "See the board.", DateSent = DateTime.UtcNow, ReadOnly = true, Recipients = rota.Recipients
                    });
                }
                // A pull lists each message once.
                var pulled = app.Do("pull", "Priya Shah | New rota");
                // Exactly one line may hold the older subject. A pull that appended the list
                // instead of replacing it would fail here.
                Assert.Single(pulled.Split('\n'), l => l.Contains("Staff meeting on Friday"));
                List(app, "Sent", "Sarah Green | Farm trip");
                Assert.DoesNotContain("Staff meeting", app.Screen);
                List(app, "Drafts", "Drafts");
                Assert.DoesNotContain("Farm trip", app.Screen);
                lock (app.Store)
                    Assert.Contains("GET message/organisation", app.Store.Served);
            }
        }

        [Fact]
        public void QuestionnaireWithAnAttachmentIsSentAndMovesToSent()
        {
            using (var app = Messaging())
            {
                // The attachment file is placed in the pick folder before composing, so tapping
                // the attachment icon finds it.
                File.WriteAllText(Path.Combine(app.PickDir, "consent.pdf"), "consent form");
                Compose(app, "farm visit");
                AddQuestion(app, "Freeform", "Any allergies?");
                AddQuestion(app, "Yes No", "Can your child come?");
                AddQuestion(app, "Multiple Choice", "Which day?", "Tuesday", "Thursday");
                AddQuestion(app, "Multiple Select", "Which snacks?", "Fruit", "Crackers");
                AddQuestion(app, "Numeric", "How many adults can help?");
                app.Do("tap attachment.png", "consent.pdf");
                app.Do("tap Preview", "Message summary", "Which snacks?");
                app.Do("back", "[Send]");
                app.Do("tap Send", "Staff meeting on Friday");

                // Polls until the message exists, is ReadOnly, and has its attachment, because
                // these can land on the server at different times.
                app.Until(() => Message(app, "Farm Visit") is var m && m != null && m.ReadOnly && m.Attachments.Count == 1);
                lock (app.Store)
                {
                    var m = Message(app, "Farm Visit");
                    Assert.Equal("Please bring wellies.", m.BodyText);
                    // One question was added for each of the five types. The multiple choice
                    // options keep their typed order.
                    Assert.Equal(5, m.Questionset.QuestionList.Count);
                    Assert.Equal(new[] { "Tuesday", "Thursday" }, m.Questionset.MultipleChoiceQuestions[0].Options.Select(o => o.OptionText));
                    Assert.Equal(MessageType.Question, m.MessageType);
                    Assert.Contains(m.Recipients, r => r.UserId == app.Store.Organisations[0].Parents[0].UserId);
                }
                List(app, "Sent", "Farm Visit");
                // An empty outbox shows the send queue has drained.
                List(app, "Outbox", "Outbox");
                Assert.DoesNotContain("Farm Visit", app.Screen);
            }
        }

        [Fact]
        public void DraftIsKeptThenDeleted()
        {
            using (var app = Messaging())
            {
                Compose(app, "lunch menu");
                // A second recipient, a staff member, is added. To then lists the new name before
                // the child's.
                app.Do("tap To", "Member proxy");
                app.Do("answer Employee", "Tom Baker");
                app.Do("toggle Tom Baker", "(on) Tom Baker");
                app.Do("tap Done", "Tom; Olivia; ");
                // Backing out of compose keeps the message as a draft. The server copy is polled
                // until it has both the body and one employee.
                app.Do("back", "Staff meeting on Friday");
                app.Until(() => Message(app, "Lunch Menu")?.BodyText == "Please bring wellies." && Message(app, "Lunch Menu").Employees.Count == 1);
                lock (app.Store)
                    Assert.Equal(app.Store.Organisations[0].Employees[1].Id, Message(app, "Lunch Menu").Employees[0]);
                List(app, "Drafts", "Lunch Menu");
                // Selecting a row shows a Delete toolbar item. Deleting asks for confirmation,
                // sets IsDeleted on the server, and returns to Drafts.
                app.Do("row 1", "toolbar [Delete]", "Lunch Menu");
                app.Do("tap Delete", "Yes");
                app.Do("answer Yes", "Drafts");
                app.Until(() => Message(app, "Lunch Menu")?.IsDeleted == true);
                List(app, "Drafts", "Drafts");
                // The list may refresh after the server call, so the message's absence is polled
                // instead of checked once.
                app.Until(() => !app.Screen.Contains("Lunch Menu"));
            }
        }

        [Fact]
        public void ComposeChecksQuestionsAndSendingInOrder()
        {
            using (var app = Messaging())
            {
                // Checks run in a fixed order: recipients first, then question text, options,
                // subject and body. Each refusal is a dialog that is dismissed back to the form.
                app.Do("tap plus_button.png", "Compose message");
                app.Do("tap Send", "Please select");
                app.Do("answer Cancel", "[Send]");
                app.Do("tap Add question", "Select Question Type");
                app.Do("answer Multiple Choice", "Add your question text");
                app.Do("tap Save", "Please enter the question text.");
                app.Do("answer OK", "[Save]");
                app.Send("type Add your question text = Which day?");
                app.Do("tap Save", "Please enter the options text.");
                app.Do("answer OK", "[Save]");
                // Delete discards the unsaved question and returns to compose.
                app.Do("tap Delete", "[Preview]");
                Assert.DoesNotContain("Which day?", app.Screen);

                app.Do("tap To", "Member proxy");
                app.Do("answer Member proxy", "Search by class");
                app.Do("pick Rainbow Room", "Olivia Smith");
                app.Do("toggle Olivia Smith", "(on) Olivia Smith");
                app.Do("tap Done", "Olivia; ");
                app.Do("tap Send", "Please enter the subject");
                app.Do("answer Cancel", "[Send]");
                app.Send("type Subject = outing");
                app.Do("tap Send", "Please enter the message");
                app.Do("answer Cancel", "[Send]");
                lock (app.Store)
                    Assert.DoesNotContain("PUT message/{id}/send", app.Store.Served);
            }
        }

        [Fact]
        public void ReadingAnInboxMessageMarksItReadAndOpensItsAttachment()
        {
            using (var app = Messaging())
            {
                // The second inbox row is the message with an attachment. Opening it marks the
                // first recipient as read on the server.
                app.Do("row 2", "Can you attend?", "meeting-agenda.txt");
                app.Until(() => Message(app, "Staff meeting on Friday").Recipients[0].Read);
                app.Send("tap Download");
                // Download asks the platform to open the file's URL on the test server's host.
                // Output records that open request.
                app.Until(() => app.Output.Contains("[open] http://" + new Uri(app.Store.BaseUrl).Host + "/files/meeting-agenda.txt"));
            }
        }

        [Fact]
        public void ReplyReachesTheServerAndCountsInSent()
        {
            using (var app = Messaging())
            {
                app.Do("row 2", "toolbar [Reply]");
                app.Do("tap Reply", "Reply to Message", "Staff meeting on Friday");
                app.Send("type Body = Yes, I will be there.");
                app.Do("tap Send", "Inbox");
                var original = Message(app, "Staff meeting on Friday");
                MessageDetail reply = null;
                // The reply is found by its OriginalMessageId and polled until it is ReadOnly. It
                // keeps the original subject, and the original recipient's RepliedId points back
                // to it.
                app.Until(() => (reply = app.Store.Organisations[0].Messages.FirstOrDefault(m => m.OriginalMessageId == original.Id)) != null && reply.ReadOnly);
                lock (app.Store)
                {
                    Assert.Equal("Yes, I will be there.", reply.BodyText);
                    Assert.Equal("Staff meeting on Friday", reply.SubjectText);
                    Assert.Equal(reply.Id, original.Recipients[0].RepliedId);
                }
                List(app, "Sent", "1 out of 2 recipients has replied | Staff meeting on Friday");
            }
        }

        [Fact]
        public void QuestionnaireResponsesAreListedPerQuestionWithWhoAnswered()
        {
            using (var app = Messaging())
            {
                List(app, "Sent", "Farm trip");
                app.Do("row 1", "Replies", "Which day suits you?", "Thursday");
                // Answers are grouped per question with a count per choice: the yes/no question
                // shows two Yes and zero No. Carriage returns are stripped so the check holds on
                // any line ending.
                Assert.Contains("Yes :\n2\nNo :\n0", app.Screen.Replace("\r", ""));
                // Tapping the second count of 1 on screen lists who gave that answer, with the
                // child first and the parent in brackets.
                app.Do("tap 1 #2", "David Jones");
                Assert.Contains("Noah Jones (David Jones)", app.Screen);
            }
        }

        [Fact]
        public void BackToTimelineRestoresTheRootAndMessagingCountsUnread()
        {
            using (var app = Messaging())
            {
                // Leaving for the timeline and re-entering messaging rebuilds the root. The menu
                // then shows the inbox's unread count again.
                app.Do("menu", "Back to timeline");
                app.Do("tap Back to timeline", "Add an observation");
                app.Do("menu", "Messaging");
                app.Do("tap Messaging", "Staff meeting on Friday");
                // Tom's message and the two parents' replies to the farm trip are unread.
                app.Do("menu", "Inbox(3)");
            }
        }
    }
}
