/*
 * Drives organisation registration from the welcome page by sending text commands ("tap", "type",
 * "pick", "answer") to an AppSession and waiting for texts to appear on screen. It then reads the
 * server's Store (its organisations and the Served log of calls) under the store's lock. StepOne
 * is the shared opening: it fills the first form and stops once the password is typed, so each
 * test carries on from there. The first class covers the free plan, a declined card and each
 * missing field. The second class builds RegisterModel directly in the test process, with host
 * services loaded by reflection, a server started for the test and its address passed through an
 * environment variable, and it waits on model state with Until.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Capture.Mobile.Views.LoggedOutViews;
using WELVOTO.Mobile.Core.DependencyServices;
using WELVOTO.Mobile.Core.State;
using WELVOTO.Mobile.Core.Sync;
using Xamarin.Forms;
using Xamvvm;
using Xunit;

namespace Capture.Tests
{
    /// <summary>Creating an organisation from the welcome page: free plan, paid plan declined or paid, and the form's checks.</summary>
    public class RegisterOrganisationJobTests
    {
        /// <summary>Fills step 1 with the country and organisation name given, and goes on to step 2.</summary>
        static void StepOne(AppSession app, string country, string name = "Busy Bees")
        {
            // The Create portal button must be on screen before the first tap is sent.
            app.WaitFor("[Create portal]");
            app.Do("tap Create portal", "{Forename}");
            // The email is typed with capitals, and the free-plan test expects it stored
            // lower-cased.
            foreach (var field in new[] { "Forename = Ann", "Surname = Lee", "Organisation name = " + name, "Email = Ann@Example.com", "Post code = AB1 2CD" })
                app.Send("type " + field);
            // In these tests the country picks the path: United Kingdom goes straight to Register,
            // while United States adds the organisation-size and card steps.
            app.Send("pick " + country);
            // The expected URL is the name with spaces removed and lower-cased, so "Busy Bees"
            // gives "busybees", and it must show together with the password field.
            app.Do("tap Next", name.Replace(" ", "").ToLower(), "{Choose a password}");
            app.Send("type Choose a password = secret1");
        }

        [Fact]
        public void FreePlanCreatesTheOrganisationAndGoesOnToSignIn()
        {
            using (var app = new AppSession())
            {
                // This name gives the URL littleacornsnursery, which the seeded organisation
                // already uses, so the first Register is refused.
                StepOne(app, "United Kingdom", "Little Acorns Nursery");
                app.Do("tap Register", "This URL is not available.");
                // Back returns to step 1 with the typed name still filled in, and retyping the
                // name changes the URL that Next derives.
                app.Send("answer OK").Do("tap Back", "{Organisation name} Little Acorns Nursery");
                app.Send("type Organisation name = Busy Bees").Do("tap Next", "busybees");
                // A successful registration ends on the staff picker, showing the new employee's
                // initials and the + button.
                app.Do("tap Register", "AL", "[+]");
                // The server handles requests on its own threads, so the store is read under its
                // lock.
                lock (app.Store)
                {
                    var org = app.Store.Organisations.Single(o => o.Details.OrganisationName == "Busy Bees");
                    Assert.Equal("busybees", org.Details.Url);
                    // The email typed with capitals comes back lower-cased.
                    Assert.Equal("ann@example.com", org.Employees.Single().Email);
                    Assert.Contains("POST organisation", app.Store.Served);
                }
            }
        }

        [Fact]
        public void PaidPlanShowsThePricesAndTheDeclinedCardCreatesNothing()
        {
            using (var app = new AppSession())
            {
                StepOne(app, "United States");
                app.Do("tap Next", "Organisation size:");
                app.Send("pick Up to 25 Members");
                // Picking the Annual period must show both prices and the saving message before
                // any card details are entered.
                app.Do("pick Annual", "£ 25.0 + VAT", "£ 37.0 + VAT", "Save £ 8.0 per year by paying annually");
                // A month of 03 and a year two ahead of now keep the expiry date valid whenever
                // the test runs.
                foreach (var input in new[] { "type Card number = 4000000000000002", "type Security number = 123", "pick 03", "pick " + (DateTime.Now.Year + 2) })
                    app.Send(input);
                // This card number is one the test expects to be refused, and the message comes
                // back from the billing step.
                app.Do("tap Register", "Your card was declined.");
                lock (app.Store)
                {
                    // The payment key was fetched, but no organisation POST went out, so a refused
                    // card stops the flow before anything is created.
                    Assert.DoesNotContain(app.Store.Organisations, o => o.Details.OrganisationName == "Busy Bees");
                    Assert.Contains("GET config/stripeapipublickey", app.Store.Served);
                    Assert.DoesNotContain(app.Store.Served, s => s.StartsWith("POST organisation"));
                }
            }
        }

        [Fact]
        public void EachEmptyFieldIsAskedForInTurnAndNothingIsSent()
        {
            using (var app = new AppSession())
            {
                app.WaitFor("[Create portal]");
                app.Do("tap Create portal", "{Forename}");
                // Each entry holds the button to tap, the alert text expected (null when the tap
                // should simply move on), and then either the input that fills the missing field
                // or, when the message is null, the text to wait for.
                var steps = new[]
                {
                    ("tap Next", "Please enter the forename", "type Forename = Ann"),
                    ("tap Next", "Please enter the surname", "type Surname = Lee"),
                    ("tap Next", "Please enter the organisation name", "type Organisation name = Busy Bees"),
                    ("tap Next", "Please enter your email", "type Email = ann@example.com"),
                    ("tap Next", "Please select the country", "pick United States"),
                    ("tap Next", "Please enter the post code", "type Post code = 10001"),
                    ("tap Next", null, "{Choose a password}"),
                    ("tap Next", "Please enter a password", "type Choose a password = secret1"),
                    ("tap Next", null, "{Card number}"),
                    ("tap Register", "The card number is required.", "type Card number = 4242424242424242"),
                    ("tap Register", "The security number is required.", "type Security number = 123"),
                    ("tap Register", "The expiry date is not valid.", null),
                };
                // The order matters: each tap finds exactly one field missing, because every
                // earlier field has been filled by the step before it.
                foreach (var (tap, message, fill) in steps)
                {
                    if (message == null)
                    {
                        // With no alert expected, fill is a screen text to wait for, such as the
                        // password field on step 2.
                        app.Do(tap, fill);
                        continue;
                    }
                    // Every refusal arrives as an alert titled "Organisation registration", which
                    // is dismissed before the field is filled.
                    app.Do(tap, "** alert: Organisation registration", message);
                    app.Send("answer OK");
                    // The last entry has nothing to fill, so the walk ends on the expiry-date
                    // alert.
                    if (fill != null)
                        app.Send(fill);
                }
                // No step may reach the server's organisation route or any payment call.
                lock (app.Store)
                    Assert.DoesNotContain(app.Store.Served, s => s.StartsWith("POST organisation") || s.Contains("stripe"));
            }
        }
    }

    /// <summary>The paid path to the end; the app's settings and storage are one per process, hence the collection.</summary>
    [Collection("App")]
    public class RegisterOrganisationPaidTests
    {

        /// <summary>
        /// The billing stand-in pays only when a test's own call sets it, and the host runs in a child process,
        /// so this path drives the page model in this process, against the server stand-in.
        /// </summary>
        [Fact]
        public void PaidPlanWithACardThatPaysCreatesTheOrganisationAndItsSubscription()
        {
            // The platform is set up before LocalStorage.Init, and the data folder variable is set
            // before it too.
            TestPlatform.Init();
            // Unless a data folder is already given, the app's storage goes to a fresh temporary
            // folder for this run.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("CAPTURE_DATA_DIR")))
                Environment.SetEnvironmentVariable("CAPTURE_DATA_DIR", Path.Combine(Path.GetTempPath(), "capture-tests-" + Guid.NewGuid()));
            LocalStorage.Init();
            // The host assembly is loaded into this process so its payment and localisation
            // helpers can be registered as the app's services.
            var host = Assembly.LoadFrom(AppSession.HostDll);
            var stripe = host.GetType("Capture.Host.StripeHelper");
            // Pays is static, so it stays set for the whole process until the finally block turns
            // it off.
            stripe.GetProperty("Pays").SetValue(null, true);
            DependencyService.RegisterSingleton((IStripeHelper)Activator.CreateInstance(stripe));
            DependencyService.RegisterSingleton((ILocalise)Activator.CreateInstance(host.GetType("Capture.Host.Localise")));
            // Xamvvm needs a factory before RegisterModel can find its page.
            XamvvmCore.SetCurrentFactory(new XamvvmFormsFactory(null, XamvvmFormsFactory.RegisteringProperties.PageModelAssembly));
            var server = AppSession.StartServer(out var address);
            var store = (CaptureApi.Store)server.Services.GetService(typeof(CaptureApi.Store));
            // The API address is set before RegisterModel is created below.
            Environment.SetEnvironmentVariable("CAPTURE_BASE_API_URL", $"http://{address}/api/");
            try
            {
                var model = new RegisterModel();
                ((Page)model.GetPageFromCache(model)).SendAppearing();
                Until(() => model.ProceedToStep2 != null);
                model.RegisterInfo.FirstName = "Ann";
                model.RegisterInfo.LastName = "Lee";
                model.RegisterInfo.OrganisationName = "Busy Bees";
                model.RegisterInfo.Email = "ann@example.com";
                model.RegisterInfo.PostCode = "10001";
                // Country, month and year are set through their commands, as the pickers would set
                // them, while the text fields are set directly.
                model.CountrySelectedCommand.Execute("United States");
                model.ProceedToStep2.Execute(null);
                Until(() => model.IsStep2);
                model.RegisterInfo.Password = "secret1";
                model.ProceedToStep3.Execute(null);
                model.CardNumber = "4242424242424242";
                model.SecurityNumber = "123";
                model.MonthSelectedCommand.Execute("03");
                // Two years ahead keeps the card's expiry date in the future.
                model.YearSelectedCommand.Execute((DateTime.Now.Year + 2).ToString());
                model.Register.Execute(null);

                // Success is detected when the device id in DeviceSettings matches the one on
                // RegisterInfo.
                Until(() => DeviceSettings.Instance.DeviceId == model.RegisterInfo.DeviceId);
                lock (store)
                {
                    var org = store.Organisations.Single(o => o.Details.OrganisationName == "Busy Bees");
                    // The stored card id must begin with "tok_".
                    Assert.StartsWith("tok_", org.PaymentCard.Id);
                    // A United States organisation on this path is expected to get the
                    // "usa-monthly" subscription reference.
                    Assert.Equal("usa-monthly", (string)org.Subscription["Reference"]);
                    Assert.Contains("POST organisation/createsubscription", store.Served);
                }
            }
            finally
            {
                // Clean-up runs even when an assertion fails: Pays is turned off, the API address
                // is cleared and the server is stopped.
                stripe.GetProperty("Pays").SetValue(null, false);
                Environment.SetEnvironmentVariable("CAPTURE_BASE_API_URL", null);
                server.DisposeAsync().AsTask().Wait();
            }
        }

        /// <summary>
        /// Checks up to 300 times, 100 ms apart (about 30 seconds), then asserts the condition once
        /// more, so a timeout fails with a false condition.
        /// </summary>
        static void Until(Func<bool> condition)
        {
            for (var i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            Assert.True(condition());
        }
    }
}
