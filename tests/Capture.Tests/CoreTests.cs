/*
 * Runs the app's core services against real local resources: the key-value storage across a
 * shutdown and re-init, a small note store built on the Store base, and the REST write queue
 * against an HttpListener on a loopback address. The static constructor points storage at a fresh
 * temporary directory unless CAPTURE_DATA_DIR is already set, then initialises it once for the
 * whole class. Storage, settings and the queue exist once per process, so each test works on
 * shared state. The queue test starts its passes by hand through Until, which polls a condition
 * and calls a nudge between polls.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Services;
using WELVOTO.Mobile.Core.Services.Models;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Sync;
using WELVOTO.Mobile.Models.Transport;
using Xunit;

namespace Capture.Tests
{
    // The app's storage, settings and write queue are one per process, so these tests share a collection.
    [Collection("App")]
    public class CoreTests
    {
        /// <summary>
        /// Runs once, before the class's first test; the Guid suffix keeps separate runs from
        /// reading each other's files.
        /// </summary>
        static CoreTests()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CAPTURE_DATA_DIR")))
                Environment.SetEnvironmentVariable("CAPTURE_DATA_DIR", Path.Combine(Path.GetTempPath(), "capture-tests-" + Guid.NewGuid()));
            // Init must come before any storage call; the first test calls Shutdown and then Init
            // again, so storage is left initialised for the tests that follow.
            LocalStorage.Init();
        }

        [Fact]
        public async Task LocalStorageKeepsValuesAcrossARestart()
        {
            // Three keys cover the cases: an object that is saved, a value saved and then deleted,
            // and a key never written.
            LocalStorage.SaveByKey("kept", new AccessTokenResponse { AccessToken = "abc" });
            LocalStorage.SaveByKey("dropped", "x");
            await LocalStorage.DeleteForKeyAsync("dropped");

            // Shutdown followed by Init means the reads below test what survived a restart, not
            // just what this run wrote.
            LocalStorage.Shutdown();
            LocalStorage.Init();

            Assert.Equal("abc", (await LocalStorage.GetSingleValueByKeyAsync<AccessTokenResponse>("kept")).AccessToken);
            // A deleted key and a never-saved key must both read back as null, whether the type is
            // a reference type or a nullable value type.
            Assert.Null(await LocalStorage.GetSingleValueByKeyAsync<string>("dropped"));
            Assert.Null(await LocalStorage.GetSingleValueByKeyAsync<bool?>("never-saved"));
        }

        /// <summary>
        /// Item kept by the test store; On passes an event's Id to GetItem, so Id is the key it is
        /// found by.
        /// </summary>
        public class StoredNote : IStatefulItem
        {
            public Guid Id { get; set; }
            public string Text { get; set; }
        }

        /// <summary>
        /// Carries a note's new text; the constructor sets Id on the Event base.
        /// </summary>
        public class NoteWritten : Event
        {
            public readonly string Text;
            public NoteWritten(Guid id, string text) { Id = id; Text = text; }
        }

        /// <summary>
        /// Command the store turns into events through its Handle method.
        /// </summary>
        public class WriteNote : IDomainCommand<NoteStore>
        {
            public readonly Guid Id;
            public readonly string Text;
            public WriteNote(Guid id, string text) { Id = id; Text = text; }
        }

        /// <summary>
        /// State changes only through NoteWritten: Handle turns the command into one event, and On
        /// applies it by adding the note or changing its text.
        /// </summary>
        public class NoteStore : Store<StoredNote>
        {
            /// <summary>
            /// The test relies on GetInitialisedInstance to bring back what SaveState stored, as
            /// the last assertion shows.
            /// </summary>
            public static Task<NoteStore> Load() => GetInitialisedInstance(new NoteStore());

            public IEnumerable<Event> Handle(WriteNote command) => new[] { new NoteWritten(command.Id, command.Text) };

            public void On(NoteWritten ev)
            {
                // The first event for an id adds the note; a later one edits the same object in
                // place.
                var note = GetItem(ev.Id);
                if (note == null)
                    AddItem(new StoredNote { Id = ev.Id, Text = ev.Text });
                else
                    note.Text = ev.Text;
            }

            /// <summary>
            /// No server stands behind this store, so synchronising completes at once with the base
            /// class's completed task.
            /// </summary>
            public override Task SynchroniseAll() => _completedTask;
        }

        [Fact]
        public async Task StoreAppliesEventsNotifiesWatchersAndLoadsWhatItSaved()
        {
            var store = await NoteStore.Load();
            var id = Guid.NewGuid();
            var seen = new List<string>();
            // The watcher is filtered to one id, so the event for the other note must never reach
            // seen.
            store.ObserveWhere(n => n.Id == id).Subscribe(n => seen.Add(n.Text));

            // Three routes in: a command through Handle, an event dispatched directly, and an
            // event dispatched with the store type given. Only the first and third carry id, so
            // seen ends as exactly two texts.
            await store.Dispatch(new WriteNote(id, "first"));
            store.Dispatch(new NoteWritten(Guid.NewGuid(), "another note"));
            store.Dispatch<NoteStore>(new NoteWritten(id, "second"));

            Assert.Equal(new[] { "first", "second" }, seen);
            Assert.Equal("second", store.GetItem(id).Text);

            // the second text changed the note in place, which only SaveState stores
            await store.SaveState();
            // A freshly loaded instance must hold the edited text, which proves it was persisted
            // and not only kept by this object.
            Assert.Equal("second", (await NoteStore.Load()).GetItem(id).Text);
        }

        [Fact]
        public async Task WriteQueueRetriesKeepsOrdersAndAcceptsListedErrors()
        {
            // DependencyService, which the HTTP layer uses, needs a Xamarin.Forms platform.
            TestPlatform.Init();
            // Records each answered request as "segment status", in the order the requests
            // arrived.
            var sent = new ConcurrentQueue<string>();
            // Counts the refused attempts for item a; Interlocked is used because each request is
            // answered on its own task.
            int tries = 0;
            // While busy is true, item a fails with an error name the task does not accept.
            var busy = true;
            using var server = new HttpListener();
            // The listener prefix matches the base URL set in DeviceSettings below, so the queue's
            // relative items/{0} paths arrive here.
            server.Prefixes.Add("http://127.0.0.77:80/api/");
            server.Start();
            async Task Answer(HttpListenerContext context)
            {
                // The last URL segment is the task's url parameter, and it decides the reply.
                var item = context.Request.Url.Segments.Last();
                var status = 200;
                var message = "";
                // a gets 400 Item.Busy while busy, and otherwise 200 after 300 ms, so b would be
                // recorded first if it were sent without waiting; c always gets 400
                // Item.AlreadyCreated; anything else gets 200.
                if (item == "a" && busy) { Interlocked.Increment(ref tries); status = 400; message = "Item.Busy"; }
                else if (item == "a") await Task.Delay(300);
                else if (item == "c") { status = 400; message = "Item.AlreadyCreated"; }
                sent.Enqueue($"{item} {status}");
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                // Every reply carries a Message field, empty on success, and the error names in it
                // are the ones the assertions later find in ErrorMessages.
                var body = Encoding.UTF8.GetBytes($"{{\"Message\":\"{message}\"}}");
                await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                context.Response.Close();
            }
            // Accept loop; each request is answered on its own task, so the slow reply to a does
            // not hold up the others.
            _ = Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    var context = await server.GetContextAsync();
                    _ = Task.Run(() => Answer(context));
                }
            });
            // Points the HTTP layer at the listener before any task is queued.
            await DeviceSettings.Instance.SetValues("http://127.0.0.77/api/", "capture-tests", false);
            var queue = RestTaskProcessor.Instance;

            // a failed task stays queued, unfinished, and is tried again
            var a = new RestTaskInfo(Guid.Empty, "items/{0}", HttpMethod.Post, Guid.NewGuid(), urlParameters: "a");
            await queue.AddTask(a);
            // Waits for two refused tries with the task out of process. The nudge starts a pass
            // only while tries is 0, so the second try has to come from the queue retrying by
            // itself.
            await Until(async () => tries == 2 && !(await queue.GetTask(a.Id)).InProcess, () => { if (tries == 0) _ = queue.Process(); });
            var kept = await queue.GetTask(a.Id);
            Assert.False(kept.Completed);
            // FailedCount equals the server's count of refusals, so each failure was counted once
            // and the task was kept.
            Assert.Equal(2, kept.FailedCount);
            Assert.Contains("Item.Busy", kept.ErrorMessages);

            // a task that depends on a pending one is sent after it
            busy = false;
            // b lists a as a dependency, so the queue may not send b while a is still pending.
            var b = new RestTaskInfo(Guid.Empty, "items/{0}", HttpMethod.Put, Guid.NewGuid(), urlParameters: "b") { DependentTaskIds = new List<Guid> { a.Id } };
            await queue.AddTask(b);
            // The task disappearing from the queue marks its completion; a pass is started on each
            // poll.
            await Until(async () => await queue.GetTask(b.Id) == null, () => _ = queue.Process());
            // Only the 200 replies are compared, because a's earlier 400s are also in sent; a's
            // success must come before b's.
            Assert.Equal(new[] { "a 200", "b 200" }, sent.Where(s => s.EndsWith("200")));
            // A finished task is removed from the queue, not kept with Completed set.
            Assert.Null(await queue.GetTask(a.Id));

            // an error that the task lists as success ends it
            var c = new RestTaskInfo(Guid.Empty, "items/{0}", HttpMethod.Post, Guid.NewGuid(), urlParameters: "c") { ErrorMessagesTreatAsSuccess = new[] { "Item.AlreadyCreated" } };
            await queue.AddTask(c);
            // Waits until c's 400 was served and c is gone or no longer in process; the
            // null-conditional counts a removed task as finished.
            await Until(async () => sent.Contains("c 400") && !((await queue.GetTask(c.Id))?.InProcess ?? false), () => _ = queue.Process());
            // Item.AlreadyCreated is in c's ErrorMessagesTreatAsSuccess, so the 400 ends the task
            // as a success would.
            Assert.Null(await queue.GetTask(c.Id));

            // so does it for an upload under way, which is then reported completed
            var completed = new ConcurrentQueue<Guid>();
            // Collects completion notices so the upload case can check that a faulted upload
            // listed as success is still reported as completed.
            queue.TaskCompletedEventHandler += (sender, task) => completed.Enqueue(task.Id);
            // d is queued already in process with an operating-system task id, as if its upload
            // had started; UploadFaulted is given that id, not d.Id.
            var d = new RestTaskInfo(Guid.Empty, "items/{0}", HttpMethod.Post, Guid.NewGuid(), urlParameters: "d")
                { IsUpload = true, InProcess = true, OperatingSystemTaskId = "upload-d", ErrorMessagesTreatAsSuccess = c.ErrorMessagesTreatAsSuccess };
            await queue.AddTask(d);
            await queue.UploadFaulted("upload-d", "Item.AlreadyCreated");
            Assert.Null(await queue.GetTask(d.Id));
            Assert.Contains(d.Id, completed);
        }

        // A task added while a pass of the queue runs may wait for the next pass, which the app starts on a
        // timer; nudge stands in for that timer.
        static async Task Until(Func<Task<bool>> condition, Action nudge)
        {
            // Polls at most 200 times, 50 ms apart (about ten seconds), nudging before each wait;
            // the final assert turns a timeout into a test failure instead of a hang.
            for (var i = 0; i < 200 && !await condition(); i++)
            {
                nudge();
                await Task.Delay(50);
            }
            Assert.True(await condition());
        }
    }
}
