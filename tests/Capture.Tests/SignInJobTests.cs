/*
 * Tests the path from start-up to a signed-in timeline. They cover routing at start and the
 * new-version notice, device registration by code (including a reply lost on the way), setting a
 * first PIN, and signing in online and offline. They also cover a staff account request, accepting
 * the terms, and signing out when the server stops accepting the token. Tests change the server
 * store under its lock, often before Restart so the next start sees the change, and read Served to
 * confirm which calls were made. One test keeps a registration request waiting while it stops the
 * server, and uses ASP.NET Core diagnostic events to know when the request has arrived.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using CaptureApi;
using Capture.Mobile.Shared;
using Capture.Mobile.Shared.Enums;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Capture.Tests
{
    /// <summary>Start and route, device registration, PIN sign-in, staff request, terms, data load, log out.</summary>
    public class SignInJobTests
    {
        [Fact]
        public void RegisteredDeviceStartsOnTheStaffPickerAndSaysWhenTheStoreHasANewerVersion()
        {
            using (var app = new AppSession())
            {
                app.Register();
                lock (app.Store)
                {
                    // Config is rebuilt with every value copied except one, set to "99.0", which
                    // the test expects to be taken as a newer store version.
                    var c = app.Store.Config;
                    app.Store.Config = new Config(c.BaseUrl, c.OrganisationType, c.Market, c.Features, c.TargetTrees, c.AppSettings, c.RegularExpressions,
                        c.CommissionPercent, c.CommissionAdditionalFixedAmount, c.VatPercentage, "99.0", c.AppStoreVersion);
                    // Clearing Served leaves only the calls made by the restart below.
                    app.Store.Served.Clear();
                }

                app.Restart().WaitFor("A new version of the app is available");
                // Dismissing the notice leads to the staff picker with its initials tiles.
                app.Do("answer OK", "SG", "TB");
                lock (app.Store)
                    Assert.Contains("GET organisation/details", app.Store.Served);
            }
        }

        [Fact]
        public void RegistrationCodeIsFourCapitalsAndAnUnknownOrEmptyOneIsRefused()
        {
            using (var app = new AppSession())
            {
                app.WaitFor("[Register device]");
                app.Do("tap Register device", "[Ready]");
                app.Do("tap Ready", "Registration code");
                // A lower-case code is shown in capitals.
                app.Do("type Registration code = acr", "{Registration code} ACR\n");
                // A three-letter code is refused before any device is created.
                app.Do("tap Register", "The registration code is not valid");
                app.Send("answer OK").Send("type Registration code = ");
                // no route serves an empty code: the server's error keeps the device on this page
                app.Do("tap Register", "Device registration failed.");
                // Neither refused code created a device on the server.
                lock (app.Store)
                    Assert.Empty(app.Store.Devices);

                app.Send("answer OK");
                // A five-letter input is cut to its first four letters, so "acrnx" becomes ACRN.
                app.Do("type Registration code = acrnx", "{Registration code} ACRN\n");
                app.Do("tap Register", "SG");
                lock (app.Store)
                    Assert.Single(app.Store.Devices);
            }
        }

        [Fact]
        public void AfterAnAnswerLostOnTheWayTheRetrySaysTheDeviceIsRegisteredAndGoesOnToSignIn()
        {
            using (var app = new AppSession())
            {
                app.WaitFor("[Register device]");
                app.Do("tap Register device", "[Ready]");
                app.Do("tap Ready", "Registration code");
                app.Send("type Registration code = ACRN");
                Task stopped;
                // Set once the server sees a registration request for this session's host.
                var arrived = new ManualResetEventSlim();
                var subscriptions = new List<IDisposable>();
                var address = new Uri(app.Store.BaseUrl).Host;
                // Listens to every diagnostic source and, for ASP.NET Core, picks out events
                // carrying an HttpContext whose host matches and whose path contains
                // "registration".
                var listeners = DiagnosticListener.AllListeners.Subscribe(Observer.Create<DiagnosticListener>(l =>
                {
                    if (l.Name == "Microsoft.AspNetCore")
                        lock (subscriptions)
                            subscriptions.Add(l.Subscribe(Observer.Create<KeyValuePair<string, object>>(e =>
                            {
                                if (e.Value is HttpContext h && h.Request.Host.Host == address && h.Request.Path.Value.Contains("registration"))
                                    arrived.Set();
                            })));
                }));
                // The lock is held until the app shows the failure, so the server cannot answer
                // before it goes down.
                lock (app.Store)
                {
                    // The request waits for the server's state while the server goes down: it registers the device,
                    // but the answer is lost.
                    app.Send("tap Register");
                    Assert.True(arrived.Wait(30000));
                    // After a short pause the server is stopped, and the 500 ms token cuts its
                    // shutdown short.
                    Thread.Sleep(500);
                    stopped = app.Server.StopAsync(new CancellationTokenSource(500).Token);
                    app.WaitFor("Device registration failed.");
                }
                // The stop is only awaited after the lock is released, which lets the waiting
                // request go on.
                stopped.Wait();
                listeners.Dispose();
                lock (subscriptions)
                    subscriptions.ForEach(d => d.Dispose());
                // Even though the answer was lost, the server ends up holding the one device.
                Assert.True(SpinWait.SpinUntil(() => { lock (app.Store) return app.Store.Devices.Count == 1; }, 10000));
                // A second server starts on the same address from the seed and is given the first
                // server's device list.
                using (var again = Program.Start(app.Store.BaseUrl, Path.Combine(AppContext.BaseDirectory, "seed.json")))
                {
                    var store = again.Services.GetRequiredService<Store>();
                    lock (store)
                        store.Devices = app.Store.Devices;
                    app.Send("answer OK");
                    // Retrying with the same code is answered as already registered, and the app
                    // carries on to the staff picker.
                    app.Do("tap Register", "This device is already registered.");
                    app.Do("answer OK", "SG", "TB");
                }
            }
        }

        [Fact]
        public void FirstPinIsSetAndSignsInAgainAfterLogOutAndRestart()
        {
            using (var app = new AppSession())
            {
                app.Register();
                app.Do("tap SG", "PIN number", "[Confirm PIN]");
                app.Send("type UserPin = 123");
                // A three-digit PIN is refused by length.
                app.Do("tap Confirm PIN", "The PIN length is not valid.");
                app.Send("answer OK").Send("type UserPin = 1234");
                app.Do("tap Confirm PIN", "(menu)", "Add an observation");
                lock (app.Store)
                {
                    var sarah = app.Store.Organisations[0].Employees.Single(e => e.FirstName == "Sarah");
                    // The server keeps the PIN under the user's id.
                    Assert.Equal("1234", app.Store.Pins[sarah.UserId]);
                    // Signing in loads posts, members, groups and target nodes, then asks for the
                    // last change id.
                    foreach (var call in new[] { "GET organisation/listpagedposts", "GET organisation/members", "GET organisation/groups", "GET organisation/targetnodes", "POST sync/GetLastChangeId" })
                        Assert.Contains(call, app.Store.Served);
                }

                app.Do("menu", "Logout");
                app.Do("tap Logout", "SG", "TB");
                // After a restart the device stays registered and opens on the staff picker.
                app.Restart().WaitFor("SG", "TB");
                app.Do("tap SG", "[Login]");
                app.Send("type UserPin = 4321");
                // When online, a wrong PIN is refused with "Incorrect PIN.", which is a different
                // text from the offline message in the next test.
                app.Do("tap Login", "Incorrect PIN.");
                app.Send("answer OK").Send("type UserPin = 1234");
                app.Do("tap Login", "(menu)", "Add an observation");
            }
        }

        [Fact]
        public void OfflineThePinKeptOnTheDeviceSignsIn()
        {
            using (var app = new AppSession())
            {
                app.SignIn();
                app.Do("menu", "Logout");
                app.Do("tap Logout", "SG", "TB");
                // With the server stopped, the PIN is checked against the one kept on the device.
                app.Server.StopAsync().Wait();

                app.Do("tap SG", "[Login]");
                app.Send("type UserPin = 4321");
                app.Do("tap Login", "The PIN is incorrect.");
                app.Send("answer OK").Send("type UserPin = 1234");
                app.Do("tap Login", "(menu)");
            }
        }

        [Fact]
        public void StaffAccountRequestReachesTheServerAndABlankNameIsRefused()
        {
            using (var app = new AppSession())
            {
                app.Register().Do("tap +", "[Register]");
                app.Send("type Surname = Hart").Send("type Email = kim@example.com");
                // Surname and email alone are refused until a forename is typed.
                app.Do("tap Register", "Please enter the forename");
                app.Send("answer OK").Send("type Forename = Kim");
                app.Do("tap Register", "SG", "TB");
                lock (app.Store)
                {
                    var kim = app.Store.Organisations[0].Employees.Single(e => e.Email == "kim@example.com");
                    Assert.Equal("Hart", kim.LastName);
                    // A requested account is created with the ClockOnOff role.
                    Assert.Contains(OrganisationRole.ClockOnOff, kim.Roles);
                }
            }
        }

        [Fact]
        public void EditorAcceptsTheTermsAndTheServerKeepsTheVersion()
        {
            using (var app = new AppSession())
            {
                // Signing in as LB leads to the terms page after the PIN is set.
                app.Register().Do("tap LB", "PIN number");
                app.Send("type UserPin = 1234");
                // The terms page is served from the server's files.
                app.Do("tap Confirm PIN", "[Accept]", "(web " + app.Store.FileUrl("terms.html") + ")");
                // The wait ends when the busy marker is gone, and the app's output is shown if it
                // times out.
                Assert.True(SpinWait.SpinUntil(() => !app.Screen.Contains("(busy)"), 60000), app.Output);
                app.Do("tap Accept", "(menu)");
                lock (app.Store)
                    Assert.Equal("1", app.Store.Organisations[0].Employees.Single(e => e.FirstName == "Leo").AcceptedTermsAndConditionsVersion);
            }
        }

        [Fact]
        public void TheMinuteCheckSignsOutWhenTheServerRejectsTheToken()
        {
            using (var app = new AppSession())
            {
                app.SignIn();
                // Clearing every token makes the server reject the session, and the app falls back
                // to the staff picker with no user action.
                lock (app.Store)
                    app.Store.Tokens.Clear();
                app.WaitFor("SG", "TB");
                Assert.DoesNotContain("(menu)", app.Screen);
            }
        }
    }
}
