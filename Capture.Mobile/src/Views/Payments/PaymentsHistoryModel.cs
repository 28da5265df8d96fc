/*
 * Builds a newest-first payment history for a page: Init fetches the organisation's payment
 * requests and keeps only paid or overdue ones that have a matching member name, a description and
 * a positive amount. The properties notify bindings only when their value actually changes.
 * Loading is true while the fetch runs, then OnModelReady is invoked with the model before the
 * base Init runs.
 */
using Capture.Mobile.Services;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Capture.Mobile.Common;
using System.Linq;
using Xamarin.Forms;
namespace Capture.Mobile.Views.Payments
{
	public class PaymentsHistoryModel : CaptureBasePageModel
    {
        internal override async Task Init()
        {         
            Loading = true;
            // Starting from a fresh list means repeated Init calls never pile up duplicate rows.
            PaymentSummaryList = new List<PaymentHistorySummary>();
            // If there is no current app or no state, the list stays empty but Loading is still
            // cleared and OnModelReady still fires.
            if (App.Current != null)
            {
                var appState = App.State;
                if (appState != null)
                {
                    try
                    {

                        var results = await _paymentService.GetOrganisationPaymentRequests();
                        if(results!=null)
                        {
                            // Only Paid and OverDue requests survive, so every other status never
                            // reaches the page.
                            results = results.Where(x => x.PaymentRequestStatus == PaymentRequestStatus.Paid || x.PaymentRequestStatus == PaymentRequestStatus.OverDue).ToList();
                            if(results.Any() && appState.MemberSummaries!=null)
                            {
                                foreach (var item in results)
                                {
                                    // The member whose Id equals PersonaId supplies the name; no
                                    // match yields null, which the next check rejects.
                                    var name = appState.MemberSummaries.FirstOrDefault(m => m.Id == item.PersonaId)?.FullName;
                                    if(!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(item.Description) && item.Amount > 0)
                                    {
                                        // The row date is the due date when present, otherwise the
                                        // creation date; for example, a request with no due date
                                        // is listed under the day it was created. Description is
                                        // stored as Type.
                                        PaymentSummaryList.Add(new PaymentHistorySummary(item.DatePaymentDue.HasValue?item.DatePaymentDue.Value:item.DateCreated,name, item.Description, item.Amount,item.PaymentRequestStatus));
                                    }
                                }
                            }
                        }
                        if(PaymentSummaryList != null && PaymentSummaryList.Any())
                        {
                            // Sorting produces a new list, so assigning it raises PropertyChanged
                            // a second time and bound views see the sorted order.
                            PaymentSummaryList = PaymentSummaryList.OrderByDescending(x=>x.PaidDate).ToList();
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

            }
            Loading = false;
            // The null-conditional skips the call when no command is attached.
            OnModelReady?.Execute(this);
            await base.Init();
        }

        public List<PaymentHistorySummary> PaymentSummaryList
        {
            get
            {
                return paymentSummaryList;
            }

            set
            {
                // For lists Equals compares references, so assigning the same instance again
                // raises no notification.
                if (Equals(paymentSummaryList, value))
                {
                    return;
                }

                paymentSummaryList = value;
                OnPropertyChanged(nameof(PaymentSummaryList));
            }
        }

        public string NoPayments
        {
            get
            {
                return noPayments;
            }

            set
            {
                // Ordinal comparison means values differing only in case still count as a change.
                if (string.Equals(noPayments, value, StringComparison.Ordinal))
                {
                    return;
                }

                noPayments = value;
                OnPropertyChanged(nameof(NoPayments));
            }
        }

        public bool Loading
        {
            get
            {
                return loading;
            }

            set
            {
                if(loading == value)
                {
                    return;
                }
                loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }

        readonly IPaymentService _paymentService;
        List<PaymentHistorySummary> paymentSummaryList;
        bool loading;
        string noPayments;
        public Command OnModelReady;
        public PaymentsHistoryModel()
        {
            // The service is created directly here rather than passed in.
            _paymentService = new PaymentService();
            PaymentSummaryList = new List<PaymentHistorySummary>();
        }
        public class PaymentHistorySummary
        {
            public string Name { get; set; }
            public string Type { get; set; }

            /// <summary>
            /// The name says paid, but Init fills it with the due or creation date.
            /// </summary>
            public DateTime PaidDate { get; set; }
            public decimal Amount { get; set; }
            public PaymentRequestStatus Status { get; set; }
            public PaymentHistorySummary(DateTime paidDate,string name,string type,decimal amount, PaymentRequestStatus status)
            {
                Name = name;
                Type = type;
                PaidDate = paidDate;
                Amount = amount;
                Status = status;
            }
        }
    }

}
