/*
 * Checks the app's start on a fresh install and its device registration, reading the session's
 * store to confirm the config request and the single device record.
 */
using System.Linq;
using Xunit;

namespace Capture.Tests
{
    public class StartJobTests
    {
        [Fact]
        public void FreshInstallShowsTheWelcomePageAfterTheStartUpWork()
        {
            using (var app = new AppSession())
            {
                // No SignIn here, so the session starts from the welcome page.
                app.WaitFor("[Create portal]", "[Register device]");

                lock (app.Store)
                    Assert.Contains("GET config", app.Store.Served);
                app.Do("tap Register device", "[Ready]");
            }
        }

        [Fact]
        public void DeviceRegisteredWithTheSeededCodeListsTheSeededStaff()
        {
            using (var app = new AppSession())
            {
                var staffPicker = app.Register().Screen;

                // Each seeded staff member's initials must appear in the staff picker that
                // registration leads to.
                foreach (var initials in new[] { "SG", "TB", "PS", "LB" })
                    Assert.Contains(initials, staffPicker);
                lock (app.Store)
                    Assert.Single(app.Store.Devices);
            }
        }
    }
}
