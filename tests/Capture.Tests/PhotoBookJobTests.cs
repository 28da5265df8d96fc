/*
 * Drives the photo book features end to end: creating a book for a child, form checks, previews,
 * and ordering with an address, a card and a payment. Most tests use AppSession against the
 * server's store. The helpers take a send function and a run-and-wait function rather than a
 * session, so the same steps can also drive HostInProcess. HostInProcess loads the host and the
 * app's assemblies into a separate AssemblyLoadContext for the one theory that sets static
 * properties on the StandIn type before the app starts. That theory starts its own server and
 * restores the environment variables it overrides.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Loader;
using System.Threading;
using Capture.Mobile.Shared.ReadModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Capture.Tests
{
    /// <summary>Photo books (create, preview, order and pay, view orders). One test sets the
    /// app's settings for this process, so the class joins the tests that share them.</summary>
    [Collection("App")]
    public class PhotoBookJobTests
    {
        /// <summary>
        /// Member id expected on the books created for the child; the preview test also seeds its
        /// books with it.
        /// </summary>
        const string Amelia = "99a3ef92-c810-59e1-a3b4-d52041fe3f39";

        /// <summary>
        /// send issues a command without waiting, and doing runs one and waits for all the listed
        /// texts, so the helpers work with both AppSession and HostInProcess.
        /// </summary>
        static void OpenPhotoBooks(Action<string> send, Func<string, string[], string> doing)
        {
            doing("menu", new[] { "Photo books" });
            doing("tap Photo books", new[] { "PhotoBook(s)", "View Orders" });
            // Uses send rather than doing because what shows next varies; when there are no books
            // a dialog appears, and the caller answers it.
            send("tap PhotoBook(s)");
        }

        /// <summary>Signs in, creates a book for Amelia (the child with a photo) and comes back to the list.</summary>
        static void CreateAmeliasBook(Action<string> send, Func<string, string[], string> doing)
        {
            OpenPhotoBooks(send, doing);
            // The empty list shows a message first; answering it leaves the create button showing.
            doing("answer OK", new[] { "[Create photo book]" });
            doing("tap Create photo book", new[] { "{Title}", "0 Children(s) Selected" });
            send("type Title = Autumn");
            // up to the day of Amelia's photo (07 Dec 2026, 10:15): the form sends the To day as its midnight
            send("type ToDatePicker = 07 Dec 2026");
            doing("tap Modify", new[] { "Amelia Taylor" });
            doing("toggle Amelia Taylor", new[] { "(on) Amelia Taylor" });
            doing("tap Done", new[] { "1 Children Selected" });
            // The new row shows the title, the child and the book's price, so the book was created
            // on the server and listed.
            doing("tap Create new", new[] { "Autumn | Amelia Taylor | £14.99" });
        }

        /// <summary>Selects the list's book and confirms it for an order.</summary>
        static void Order(Func<string, string[], string> doing)
        {
            // (x) marks the book as selected for the order.
            doing("toggle Autumn", new[] { "(x) Autumn" });
            doing("tap Create order", new[] { "Have you reviewed the content" });
            // Confirming the content review opens the address form.
            doing("answer Yes", new[] { "{Please enter the forename}" });
        }

        static void OrderWithAddress(Action<string> send, Func<string, string[], string> doing)
        {
            Order(doing);
            Address(send, doing);
        }

        static void Address(Action<string> send, Func<string, string[], string> doing)
        {
            // Fills every field the address form requires, since Next refuses any that are left
            // empty.
            send("type Please enter the forename = Sarah");
            send("type Please enter the surname = Green");
            send("type Please enter address line 1 = 1 Oak Lane");
            send("type Please enter the post code = AB1 2CD");
            send("type Please enter the city = Leeds");
            send("type Please enter the state = Yorkshire");
            // pick chooses the country from the picker.
            send("pick United Kingdom");
            doing("tap Next", new[] { "Order photo book" });
        }

        static void EnterCard(Action<string> send, Func<string, string[], string> doing)
        {
            // Waits for the security field to appear before the remaining card fields are sent.
            doing("type Please enter the card number = 4242424242424242", new[] { "{Please enter the security number}" });
            send("type Please enter the security number = 123");
            // Expiry month and year are picked, not typed.
            send("pick 05");
            send("pick 2030");
            send("type Please enter the post code = AB1 2CD");
        }

        [Fact]
        public void PhotoBookForAChildIsCreatedOnTheServerAndListed()
        {
            using (var app = new AppSession())
            {
                app.SignIn();
                CreateAmeliasBook(c => app.Send(c), (c, t) => app.Do(c, t));
                Assert.DoesNotContain("There are no photo books.", app.Screen);

                lock (app.Store)
                {
                    var book = app.Store.Organisations[0].PhotoBooks.Single();
                    // The book has the typed title and exactly one member, the selected child.
                    Assert.Equal(("Autumn", Guid.Parse(Amelia)), (book.Title, book.MemberIds.Single()));
                    Assert.Contains("POST photobook/createphotobook", app.Store.Served);
                }
            }
        }

        [Fact]
        public void PhotoBookFormRefusesEachMissingFieldAndNamesTheServersError()
        {
            using (var app = new AppSession())
            {
                app.SignIn();
                OpenPhotoBooks(c => app.Send(c), (c, t) => app.Do(c, t));
                app.Do("answer OK", "[Create photo book]");
                app.Do("tap Create photo book", "{Title}");
                // Each refusal means that Create new shows the message and OK returns to the form.
                void Refused(string message)
                {
                    app.Do("tap Create new", message);
                    app.Do("answer OK", "[Create new]");
                }
                // The form checks the title first, then the child, then the date.
                Refused("Please enter a photo book title.");
                app.Send("type Title = Summer");
                Refused("No child is selected.");
                app.Do("tap Modify", "Olivia Smith");
                app.Do("toggle Olivia Smith", "(on) Olivia Smith");
                app.Do("tap Done", "1 Children Selected");
                // Today's UTC date in the picker's format, used once the invalid date has been
                // refused.
                var today = DateTime.UtcNow.ToString("dd MMM yyyy");
                // A past To date makes the form refuse the dates before any request is made.
                app.Do("type ToDatePicker = 01 Jan 2025", "date 01 Jan 2025");
                Refused("The from date is not valid.");
                // None of the refusals so far reached the server.
                lock (app.Store)
                    Assert.DoesNotContain("POST photobook/createphotobook", app.Store.Served);

                app.Send("type ToDatePicker = " + today);
                // Olivia's only observation holds a video: the server makes no book, and says why.
                Refused("PhotoBook.NoAvailablePosts");
                lock (app.Store)
                    app.Store.Organisations[0].Members.RemoveAll(m => m.FullName == "Olivia Smith");
                Refused("The member was not found.");
                lock (app.Store)
                    Assert.Empty(app.Store.Organisations[0].PhotoBooks);
            }
        }

        [Fact]
        public void PreviewShowsTheBooksSpreadsOrSaysItIsBeingMade()
        {
            using (var app = new AppSession())
            {
                // Two books are seeded before sign-in: one with no preview images and one with
                // four.
                lock (app.Store)
                {
                    var org = app.Store.Organisations[0];
                    var photo = org.Posts.SelectMany(p => p.Artifacts).First(a => a.FileType.ToString() == "Image");
                    // Preview entries pair a page number with an artifact; all four pages reuse
                    // the same image.
                    foreach (var (title, preview) in new[] { ("Spring", new List<KeyValuePair<int, ArtifactSummary>>()), ("Autumn", new List<KeyValuePair<int, ArtifactSummary>> { new(1, photo), new(2, photo), new(3, photo), new(4, photo) }) })
                        org.PhotoBooks.Add(new PhotoBookDetail { Id = Guid.NewGuid(), Title = title, MemberIds = new List<Guid> { Guid.Parse(Amelia) }, DateCreated = DateTime.UtcNow, PreviewImageArtifacts = preview });
                }
                app.SignIn();
                OpenPhotoBooks(c => app.Send(c), (c, t) => app.Do(c, t));
                // The list shows Autumn first and Spring second, so #1 and #2 below refer to them
                // in that order.
                app.WaitFor("1. ( ) Autumn", "2. ( ) Spring");
                // An empty preview list gives the being-made message instead of pages.
                app.Do("tap Preview #2", "We are generating preview for this Photobook. Please come back after 5 minutes.");
                app.Do("answer OK", "2. ( ) Spring");
                // Four pages: the cover, one spread of two, the back.
                var spreads = app.Do("tap Preview #1", "3. ");
                // Exactly three numbered entries must appear for the four pages.
                Assert.DoesNotContain("4. ", spreads);
                // A preview opened from the list offers no order button.
                Assert.DoesNotContain("[Create order]", spreads);
            }
        }

        [Fact]
        public void OrderWithANewCardThatTheBillingServiceDeclinesShowsTheCardErrorAndPaysNothing()
        {
            using (var app = new AppSession())
            {
                app.SignIn();
                CreateAmeliasBook(c => app.Send(c), (c, t) => app.Do(c, t));
                Order((c, t) => app.Do(c, t));
                // Next on an empty address form lists every missing field in one message.
                app.Do("tap Next", "Please enter the forename\nPlease enter the surname\nPlease enter address line 1\nPlease enter the post code\nPlease enter the city\nPlease enter the state");
                app.Do("answer OK", "[Next]");
                Address(c => app.Send(c), (c, t) => app.Do(c, t));
                app.WaitFor("{Please enter the card number}");
                // Likewise, an empty card form lists all five missing fields.
                app.Do("tap Next", "Please enter the card number\nPlease enter the security number\nPlease select the expiry month\nPlease select the expiry year\nPlease enter the post code");
                app.Do("answer OK", "[Next]");
                EnterCard(c => app.Send(c), (c, t) => app.Do(c, t));
                // Pays is not set in this process, so creating the payment method fails.
                app.Do("tap Next", "Failed to create payment method");

                lock (app.Store)
                {
                    var org = app.Store.Organisations[0];
                    var order = org.Orders.Single();
                    // The order exists with the address entered, but no card was stored and no
                    // payment request was linked.
                    Assert.Equal(("Sarah", "AB1 2CD"), (order.AddressDetails.FirstName, order.AddressDetails.AddressPostalCode));
                    Assert.Null(org.PaymentCard);
                    Assert.Equal(Guid.Empty, order.PaymentRequestId);
                    // The order was never finalised.
                    Assert.DoesNotContain(app.Store.Served, r => r.EndsWith("finaliseorder"));
                }
            }
        }

        [Fact]
        public void OrderWithTheSavedCardShowsTheSummaryAndIsListedWithTheOrders()
        {
            using (var app = new AppSession())
            {
                lock (app.Store)
                    app.Store.Organisations[0].PaymentCard = new PaymentCard { Id = "pm_saved", Description = "4242" };
                app.SignIn();
                CreateAmeliasBook(c => app.Send(c), (c, t) => app.Do(c, t));
                OrderWithAddress(c => app.Send(c), (c, t) => app.Do(c, t));
                app.WaitFor("Use existing card?", "card ending 4242");
                // 14.99 a book, 3.99 delivery, 20% VAT on both.
                var summary = app.Do("answer Yes", "Order summary", "Amelia Taylor", "£18.98", "£3.80", "£22.78", "1 Oak Lane", "[Pay]");
                Assert.Contains("Sarah Green", summary);
                // The billing stand-in declines the saved card at Pay: its error shows and Pay is there again.
                app.Do("tap Pay", "Do you want to confirm this order?");
                app.Do("answer Yes", "Your card was declined.");
                // After the decline the busy marker is gone and Pay shows again.
                Assert.DoesNotContain("(busy)", app.Do("answer OK", "[Pay]"));

                app.Do("tap Photo books", "Order photo book");
                app.Do("back", "[Create order]");
                app.Do("back", "View Orders");
                // The orders list counts the books and their VAT, not the delivery.
                app.Do("tap View Orders", "1. " + DateTime.UtcNow.ToString("MM/dd/yyyy") + " | 1 | £18.79");
                app.Do("tap Details", "Order summary", "1 Oak Lane");
                lock (app.Store)
                    Assert.Contains("GET order/listorders", app.Store.Served);
            }
        }

        /// <summary>
        /// The one path where the billing stand-in must pay: only a test's own call may set it, so this test
        /// runs the app (through the host's own start and touch calls) in its own process, in a load context of
        /// its own so that its Xamarin.Forms is apart from the other tests'.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("https://bank.example/authorise")]
        public void OrderPaidWithACardTheBillingServiceTakesIsFinalisedAndPaid(string bankAuthorisationPage)
        {
            // Saves the three variables this test overrides so that the finally block restores
            // them; restoring a null value removes the variable again.
            var saved = new[] { "CAPTURE_DATA_DIR", "CAPTURE_BASE_API_URL", "CAPTURE_SYNC_URL" }.ToDictionary(n => n, Environment.GetEnvironmentVariable);
            // A fresh data directory keeps this app's storage apart from the other tests'.
            var dataDir = Directory.CreateTempSubdirectory("capture-").FullName;
            // Starts a separate server on another loopback address, seeded from seed.json beside
            // the test binaries.
            var server = CaptureApi.Program.Start("http://127.0.0.20:80", Path.Combine(AppContext.BaseDirectory, "seed.json"));
            try
            {
                Environment.SetEnvironmentVariable("CAPTURE_DATA_DIR", dataDir);
                Environment.SetEnvironmentVariable("CAPTURE_BASE_API_URL", "http://127.0.0.20/api/");
                Environment.SetEnvironmentVariable("CAPTURE_SYNC_URL", "http://127.0.0.20/");
                // Loads the host and the app fresh, so the StandIn type's static values here are
                // separate from any copy loaded elsewhere in the process.
                var app = new HostInProcess();
                // Set through reflection before Start, because the type can only be reached
                // through this load context.
                app.Type("Stripe_27_24_0.StandIn").GetProperty("Pays").SetValue(null, true);
                app.Type("Stripe_27_24_0.StandIn").GetProperty("AuthorisationPage").SetValue(null, bankAuthorisationPage);
                app.Start();
                void Send(string command) => app.Run(command);
                string Do(string command, params string[] texts)
                {
                    app.Run(command);
                    return app.WaitFor(texts);
                }
                // A fresh data directory means an unregistered device, so the test registers it
                // and signs in with a PIN before the shared steps.
                app.WaitFor("[Register device]");
                Do("tap Register device", "[Ready]");
                Do("tap Ready", "Registration code");
                Send("type Device name = Front desk");
                Send("type Registration code = ACRN");
                Do("tap Register", "SG");
                Do("tap SG", "PIN number");
                Send("type UserPin = 1234");
                Do("tap Confirm PIN", "(menu)");
                CreateAmeliasBook(Send, Do);
                OrderWithAddress(Send, Do);
                app.WaitFor("{Please enter the card number}");
                EnterCard(Send, Do);
                Do("tap Next", "Order summary", "£22.78", "[Pay]");
                Do("tap Pay", "Do you want to confirm this order?");
                // Gets the server's store from its service container to read the order and the
                // payment afterwards.
                var store = server.Services.GetRequiredService<CaptureApi.Store>();
                if (bankAuthorisationPage == null)
                    Do("answer Yes", "Payment successful for order.");
                else
                {
                    // The bank's page opens; once the holder authorises there, it sends them back to the shop's return site.
                    Do("answer Yes", "Authorisation", "(web " + bankAuthorisationPage + ")");
                    lock (store)
                        Send("browse https://orders-return.example/orders/" + store.Organisations[0].Orders.Single().Id);
                    Do("show", "Order summary", "£22.78");
                }
                lock (store)
                {
                    var org = store.Organisations[0];
                    // A new card was stored on the organisation, and its id begins with pm_.
                    Assert.StartsWith("pm_", org.PaymentCard.Id);
                    var request = org.PaymentRequests.Single(r => r.OrderId == org.Orders.Single().Id);
                    // Exactly one payment request exists for the order, with the expected
                    // description and the 22.78 total.
                    Assert.Equal(("New Photobook Order", 22.78m), (request.Description, request.Amount));
                }
                app.Run("quit");
            }
            finally
            {
                // Disposes the server and restores the environment even when an assertion has
                // failed.
                server.DisposeAsync().AsTask().Wait();
                foreach (var pair in saved)
                    Environment.SetEnvironmentVariable(pair.Key, pair.Value);
            }
        }

        /// <summary>The host stand-in loaded into this process with all the app's assemblies, in a context of its own.</summary>
        sealed class HostInProcess : AssemblyLoadContext
        {
            /// <summary>
            /// Reads the host's dependency file, so Load can find the host's own copies of its
            /// dependencies.
            /// </summary>
            readonly AssemblyDependencyResolver _resolver;
            readonly Assembly _host;
            object _screen;

            public HostInProcess() : base("app")
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                // Walks up from the test binaries to the folder that holds Capture.sln, then
                // builds the host's output path from there.
                while (!File.Exists(Path.Combine(dir.FullName, "Capture.sln")))
                    dir = dir.Parent;
                // Takes the configuration name from the test output path, so bin/Debug/net10.0
                // gives Debug and the host is loaded from the same configuration.
                var config = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory)).Parent.Name;
                var hostDll = Path.Combine(dir.FullName, "stubs", "Host", "bin", config, "net10.0", "Capture.Host.dll");
                _resolver = new AssemblyDependencyResolver(hostDll);
                _host = LoadFromAssemblyPath(hostDll);
            }

            /// <summary>
            /// Returning null lets the default context supply any assembly the resolver does not
            /// find.
            /// </summary>
            protected override Assembly Load(AssemblyName name) => _resolver.ResolveAssemblyToPath(name) is string path ? LoadFromAssemblyPath(path) : null;

            protected override IntPtr LoadUnmanagedDll(string name) => _resolver.ResolveUnmanagedDllToPath(name) is string path ? LoadUnmanagedDllFromPath(path) : IntPtr.Zero;

            /// <summary>
            /// For a name such as A.B, loads assembly A through this context and gets type A.B;
            /// passing true makes GetType throw if the type is missing.
            /// </summary>
            public Type Type(string name) => LoadFromAssemblyName(new AssemblyName(name.Substring(0, name.IndexOf('.')))).GetType(name, true);

            /// <summary>The host's start: Forms without Android, the platform's services, then new App().</summary>
            public void Start()
            {
                // Start's first parameter is a generic delegate type; the compiled lambda creates
                // Capture.Mobile.App from this context and converts it to that delegate's generic
                // argument.
                var start = _host.GetType("Capture.Host.Program").GetMethod("Start");
                var create = start.GetParameters()[0].ParameterType;
                var app = LoadFromAssemblyName(new AssemblyName("Capture.Mobile")).GetType("Capture.Mobile.App");
                var newApp = Expression.Lambda(create, Expression.Convert(Expression.New(app), create.GetGenericArguments()[0])).Compile();
                // The second argument is passed as null; the object returned is the screen that
                // Run, Text and WaitFor all go through, so Start must be called before them.
                _screen = start.Invoke(null, new object[] { newApp, null });
            }

            public void Run(string command)
            {
                try
                {
                    _screen.GetType().GetMethod("Run").Invoke(_screen, new object[] { command });
                }
                catch (TargetInvocationException e)
                {
                    // Unwraps the reflection wrapper so the failure names the command, the app's
                    // own message and the current screen.
                    throw new Xunit.Sdk.XunitException(command + ": " + e.InnerException.Message + "\n" + Text());
                }
            }

            string Text() => (string)_screen.GetType().GetMethod("Text").Invoke(_screen, null);

            public string WaitFor(params string[] texts)
            {
                for (var until = DateTime.UtcNow.AddSeconds(60); DateTime.UtcNow < until; Thread.Sleep(100))
                {
                    var text = Text();
                    // All the texts must appear in the same snapshot of the screen.
                    if (texts.All(text.Contains))
                        return text;
                }
                // On timeout, reads an Errors property from the screen's Loop object, when it has
                // one, and adds it to the failure message.
                var errors = (System.Collections.IEnumerable)_screen.GetType().GetProperty("Loop").GetValue(_screen).GetType().GetProperty("Errors")?.GetValue(_screen.GetType().GetProperty("Loop").GetValue(_screen));
                throw new Xunit.Sdk.XunitException($"The screen never showed '{string.Join("', '", texts)}':\n{Text()}\n" + string.Join("\n", errors?.Cast<object>() ?? new object[0]));
            }
        }
    }
}
