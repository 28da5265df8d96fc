/*
 * End-to-end runs of the payments screens. Each test signs in, opens the payments menu, and drives
 * request creation, a manual payment or the history, then checks the server store under lock. Some
 * tests change the store first: switching the provider off, making fees inclusive, or clearing
 * requests. A change made after a screen is open only shows once the test steps back and reopens
 * it. PickChildren selects two children of one class for a request.
 */
using System.Linq;
using Capture.Mobile.Shared.Enums;
using Xunit;

namespace Capture.Tests
{
    /// <summary>The payments menu, payment requests, manual payments and history.</summary>
    public class PaymentsJobTests
    {
        /// <summary>
        /// Returns the same session so calls can chain. It waits for two tiles that show the menu
        /// has loaded.
        /// </summary>
        static AppSession OpenPayments(AppSession app)
        {
            app.Do("menu", "Payments");
            app.Do("tap Payments", "Overdue", "History");
            return app;
        }

        static void PickChildren(AppSession app)
        {
            app.Do("tap Modify", "Search by class");
            app.Do("pick Rainbow Room", "Noah Jones", "Olivia Smith");
            app.Do("row 1", "(on) Noah Jones");
            app.Do("row 2", "(on) Olivia Smith");
            app.Do("tap Done", "2 Students Selected");
        }

        [Fact]
        public void PaymentsMenuShowsItsTilesOnlyWhileTheOrganisationIsSubscribed()
        {
            using (var app = new AppSession())
            {
                var menu = OpenPayments(app.SignIn()).WaitFor("Create Payment Request");
                Assert.DoesNotContain("You are not subscribed to payments.", menu);

                lock (app.Store)
                    app.Store.Organisations[0].PaymentProviderInfo.PaymentProvider = PaymentProvider.None;
                app.Do("back", "Add an observation");
                app.Do("menu", "Payments");
                menu = app.Do("tap Payments", "You are not subscribed to payments.");
                Assert.DoesNotContain("Create Payment Request", menu);
            }
        }

        [Fact]
        public void PaymentRequestForTwoChildrenAddsTheFeeAndSendsOneRequestEach()
        {
            using (var app = new AppSession())
            {
                OpenPayments(app.SignIn()).Do("tap Create Payment Request", "Create payment", "[Modify]");
                PickChildren(app);
                app.Send("type Payment description = Zoo trip");
                // Fees are not inclusive: 1.4% and 0.20 go on top of the amount.
                app.Do("type Amount = 100", "Transaction fee: £1.60", "Total: £101.60");
                app.Do("tap Create payment", "The payment request was sent.");

                lock (app.Store)
                {
                    var org = app.Store.Organisations[0];
                    var sent = org.PaymentRequests.Where(r => r.Description == "Zoo trip").ToList();
                    // One request goes out for each selected child, each for the full amount
                    // without the fee. Each child is found through the request's PersonaId.
                    Assert.Equal(2, sent.Count);
                    Assert.All(sent, r => Assert.Equal(100m, r.Amount));
                    Assert.Equal(new[] { "Noah Jones", "Olivia Smith" }, sent.Select(r => org.Member(r.PersonaId).FullName).OrderBy(n => n));
                }
                app.Do("answer OK", "Create Payment Request", "Overdue");
            }
        }

        [Fact]
        public void PaymentRequestFormRefusesEachMissingFieldBeforeSendingARecurringSeries()
        {
            using (var app = new AppSession())
            {
                lock (app.Store)
                    app.Store.Organisations[0].TransactionFeesInclusive = true;
                OpenPayments(app.SignIn()).Do("tap Create Payment Request", "Create payment", "[Modify]");

                // Each refusal taps create, expects a dialog with the message, and dismisses it
                // back to the form. The steps below follow the form's check order: children,
                // description, amount, interval, count, then reminder days.
                void Refused(string message)
                {
                    app.Do("tap Create payment", message);
                    app.Do("answer OK", "[Create payment]");
                }
                Refused("Please select one member.");
                PickChildren(app);
                Refused("Please enter the description.");
                app.Send("type Payment description = Lunch club");
                // A non-numeric amount and a zero amount are both refused as a missing amount.
                app.Send("type Amount = ten");
                Refused("Please enter the amount.");
                // Inclusive fees come out of the amount: the total stays as typed.
                app.Do("type Amount = 0", "Total: £0.00");
                Refused("Please enter the amount.");
                app.Do("type Amount = 20", "Total: £20.00");
                app.Do("toggle Recurring payment", "Payment schedule");
                Refused("Please select the recurring payment interval.");
                app.Do("pick Monthly", "Reminder before days");
                Refused("Please enter the number of recurring payments.");
                app.Send("type Number of payments = 3");
                Refused("Please enter the reminder days before the payment.");
                lock (app.Store)
                    Assert.DoesNotContain(app.Store.Served, r => r.StartsWith("POST paymentrequest"));

                // Picks 2 reminder days, which the recurring record stores under
                // RecurringPaymentReminderBeforeDays.
                app.Send("pick 2");
                app.Do("tap Create payment", "The payment request was sent.");
                lock (app.Store)
                {
                    var series = app.Store.Organisations[0].PaymentRequests.Where(r => r.Description == "Lunch club").ToList();
                    Assert.Contains("POST paymentrequest/members/recurring", app.Store.Served);
                    Assert.Equal(2, (int)app.Store.Organisations[0].RecurringPaymentRequests.Single()["RecurringPaymentReminderBeforeDays"]);
                    // Two children times three payments gives six requests. Their due dates fall
                    // on three distinct days, each a month after the one before.
                    Assert.Equal(6, series.Count);
                    var dues = series.Select(r => r.DatePaymentDue.Value.Date).Distinct().OrderBy(d => d).ToList();
                    Assert.Equal(new[] { dues[0], dues[0].AddMonths(1), dues[0].AddMonths(2) }, dues);
                }
            }
        }

        [Fact]
        public void ManualPaymentForAnOverdueRequestTakesItOffTheOverdueList()
        {
            using (var app = new AppSession())
            {
                OpenPayments(app.SignIn()).Do("tap Overdue", "Olivia Smith | Autumn term fees");
                Assert.DoesNotContain("Amelia Taylor", app.Screen);
                // Selecting an overdue row opens the manual payment form. A payment mode is
                // required, and a confirmation names the payer, request and amount before the
                // payment is recorded.
                app.Do("row 1", "[Create payment]", "Payment note");
                app.Do("tap Create payment", "Please select the payment mode.");
                app.Do("answer OK", "[Create payment]");
                app.Send("pick Cheque");
                app.Send("type Payment note = Paid at the desk");
                app.Do("tap Create payment", "Record a manual payment from Olivia Smith for Autumn term fees of 250");
                app.Do("answer Yes", "The payment was successful.");
                var list = app.Do("answer OK", "[Payment history]");
                // A request that has been paid leaves the overdue list.
                Assert.DoesNotContain("Olivia Smith", list);

                lock (app.Store)
                {
                    var org = app.Store.Organisations[0];
                    Assert.Equal(PaymentRequestStatus.Paid, org.PaymentRequests.Single(r => r.Description == "Autumn term fees").PaymentRequestStatus);
                    var payment = org.Payments.Single();
                    // Payments are stored as JSON objects, so fields are read by name, and the
                    // mode is converted back to the enum.
                    Assert.Equal(PaymentMode.Cheque, payment["PaymentMode"].ToObject<PaymentMode>());
                    Assert.Equal("Paid at the desk", (string)payment["Note"]);
                }
            }
        }

        [Fact]
        public void HistoryListsPaidAndOverdueRequestsNewestFirstOrSaysThereAreNone()
        {
            using (var app = new AppSession())
            {
                // History rows are numbered, an overdue row and a paid row are listed in that
                // order, and the other requests are left out.
                var history = OpenPayments(app.SignIn()).Do("tap History", "1. 11/01/2026 | Amelia Taylor | £40.00 | OverDue", "2. 09/20/2026 | Noah Jones | £12.50 | Paid");
                Assert.DoesNotContain("Olivia Smith", history);

                lock (app.Store)
                    app.Store.Organisations[0].PaymentRequests.Clear();
                app.Do("back", "Overdue");
                history = app.Do("tap History", "There are no paid payments.");
                Assert.DoesNotContain("Amelia Taylor", history);
            }
        }
    }
}
