/*
 * Drives a payment step shown in a web view. The constructor either fills the bindable title, URL
 * and order id with the loading flag on, or, with no URL, goes straight to the order summary. The
 * page forwards web view navigation events here. Each start sets the loading flag and checks for
 * the return address, which leads to the summary for the stored order. Each completion clears the
 * flag.
 */
using Capture.Mobile.Common;
using System;
using Xamarin.Forms;

namespace Capture.Mobile.Views.PhotoBook
{
    public class PaymentAuthorisationModel : CaptureBasePageModel
    {
        private bool _showLoading;
        private Guid _orderId;
        private string _webUrl;
        private string _pageTitle;

        public event EventHandler<string> DisplayAlertRequest;

        public bool ShowLoading
        {
            get { return _showLoading; }
            set
            {
                // Skipping equal values keeps bindings from getting redundant change
                // notifications; the other setters follow the same rule.
                if (_showLoading == value)
                {
                    return;
                }

                _showLoading = value;
                OnPropertyChanged();
            }
        }

        public Guid OrderId
        {
            get { return _orderId; }
            set
            {
                if (_orderId == value)
                {
                    return;
                }

                _orderId = value;
                OnPropertyChanged();
            }
        }

        public string WebUrl
        {
            get { return _webUrl; }
            set
            {
                // Ordinal comparison counts a change in letter case as a new value, while null
                // compared with null counts as equal.
                if (String.Equals(_webUrl, value, StringComparison.Ordinal))
                {
                    return;
                }

                _webUrl = value;
                OnPropertyChanged();
            }
        }

        public string PageTitle
        {
            get { return _pageTitle; }
            set
            {
                if (String.Equals(_pageTitle, value, StringComparison.Ordinal))
                {
                    return;
                }

                _pageTitle = value;
                OnPropertyChanged();
            }
        }

        public PaymentAuthorisationModel(string pageTitle, string webUrl, Guid orderId)
        {
            // With no payment URL there is nothing to load, so navigation to the summary starts on
            // a background task that the constructor does not wait for, and the properties keep
            // their defaults.
            if (String.IsNullOrEmpty(webUrl))
            {
                System.Threading.Tasks.Task.Run(async () => await this.SafeNavigate(new OrderSummaryModel(orderId, null)));
            }
            else
            {
                // Set before the URL so the loading indicator is already showing while the first
                // page loads.
                ShowLoading = true;

                PageTitle = pageTitle;
                WebUrl = webUrl;
                OrderId = orderId;
            }
        }

        public async void NavigationStarting(object sender, EventArgs e)
        {
            if (sender is WebView)
            {
                ShowLoading = true;

                // The sender check above gates this cast, which exposes the target URL of the
                // navigation.
                var args = (WebNavigationEventArgs)e;

                // This is a substring match, so a URL carrying the marker anywhere, including in
                // its path or query, ends the payment step.
                if (args.Url.Contains("orders-return.example"))
                {
                    await System.Threading.Tasks.Task.Run(async () => await this.SafeNavigate(new OrderSummaryModel(OrderId, null)));
                }
            }
        }

        /// <summary>
        /// The flag clears after every finished navigation, because the navigation result is not
        /// inspected.
        /// </summary>
        public void NavigationComplete(object sender, EventArgs e)
        {
            if (sender is WebView)
            {
                ShowLoading = false;
            }
        }
    }
}
