/*
 * Page model that loads the user's orders from an order service and turns them into rows showing
 * date, photo book count and total price, newest first. Init builds the navigation commands, then
 * fetches orders only when the running application is App and App.State is set. An empty or
 * missing result raises DisplayAlertRequest instead of filling the list. Loading starts true in
 * the constructor and is set false just before the fetch is awaited.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Capture.Mobile.Common;
using Capture.Mobile.Resx;
using Capture.Mobile.Services;
using Xamvvm;

namespace Capture.Mobile.Views.PhotoBook
{

    public class ViewPhotoBookOrdersModel : CaptureBasePageModel
    {
        private ObservableCollection<OrdersDetails> _listOrders;
        public ObservableCollection<OrdersDetails> ListOrders
        {

            get => _listOrders;
            set
            {
                if (Equals(_listOrders, value)) return;
                _listOrders = value;
                OnPropertyChanged(nameof(ListOrders));
            }
        }

        /// <summary>
        /// Carries the message text to show; a subscribing page is expected to display it.
        /// </summary>
        public event EventHandler<string> DisplayAlertRequest;


        private ICommand _viewOderDetails;

        public ICommand ViewOderDetails
        {
            get => _viewOderDetails;
            set
            {
                if (Equals(_viewOderDetails, value)) return;
                _viewOderDetails = value;
                OnPropertyChanged(nameof(ViewOderDetails));
            }
        }


        /// <summary>
        /// Holds the raw result of the latest fetch, which may be null.
        /// </summary>
        private List<Shared.ReadModels.OrderDetail> ordersList = new List<Shared.ReadModels.OrderDetail>();
        private readonly IOrderService _orderService;

        public ViewPhotoBookOrdersModel()
        {
            _orderService = new OrderService();
            ListOrders = new ObservableCollection<OrdersDetails>();
            Loading = true;
        }

        private bool _loading;
        private ICommand _backButton;
        public bool Loading
        {
            get => _loading;
            set
            {
                if (_loading == value) return;
                _loading = value;
                OnPropertyChanged(nameof(Loading));
            }
        }
        public ICommand BackButton
        {
            get => _backButton;
            set
            {
                if (Equals(_backButton, value)) return;
                _backButton = value;
                OnPropertyChanged(nameof(BackButton));
            }
        }

        internal override async Task Init()
        {
            ViewOderDetails = new BaseCommand<Guid>(async p =>
            {
                // Round-trips the Guid argument through its string form.
                Guid orderId = Guid.Parse(p.ToString());
                await SafeNavigate(new OrderSummaryModel(orderId, null));
            });
            BackButton = new BaseCommand(async p =>
            {
                await this.PopPageAsync();
            });

            // When this check fails nothing is fetched, so ListOrders stays empty and Loading
            // stays true.
            if (Xamarin.Forms.Application.Current is App && App.State != null)
            {
                Loading = false;
                ordersList = await _orderService.ListOrders();
                var ordersDetailsCollection = new List<OrdersDetails>();
                if (ordersList != null && ordersList.Count > 0)
                {
                    foreach (var order in ordersList)
                    {
                        // Orders with null or empty Products are skipped and produce no row.
                        if (order.Products != null && order.Products.Any())
                        {
                            // Counts only PhotoBook products, so an order with three products of
                            // which two are photo books shows 2.
                            var number = order.Products.Count > 0 ? order.Products.Count(p => p.ProductType == Shared.Enums.ProductType.PhotoBook) : 0;
                            // The total includes VAT, so 40.00 excluding VAT plus 8.00 VAT shows
                            // 48.00.
                            ordersDetailsCollection.Add(new OrdersDetails(order.Id, order.CreatedDate, number, order.PriceExcludingVat + order.Vat));
                        }

                    }

                }
                else
                {
                    // A null or empty result leaves ListOrders unchanged.
                    DisplayAlertRequest?.Invoke(this, AppResources.NoOrders);
                    return;
                }
                ListOrders.Clear();
                // Under descending order, rows with a null CreatedDate end up last.
                ordersDetailsCollection = ordersDetailsCollection.OrderByDescending(o => o.CreatedDate).ToList();
                // Assigning a new collection raises PropertyChanged, so bound views pick up the
                // sorted rows.
                ListOrders = new ObservableCollection<OrdersDetails>(ordersDetailsCollection);
            }

        }
    }


    /// <summary>
    /// One display row per order, built in Init from the service's order details.
    /// </summary>
    public class OrdersDetails
    {
        public Guid OrderId { get; set; }
        public DateTime? CreatedDate { get; set; }
        public int NumberOfBooks { get; set; }
        public decimal TotalPrice { get; set; }

        public OrdersDetails(Guid orderId, DateTime? createdDate, int numberOfBooks, decimal totalPrice)
        {
            OrderId = orderId;
            CreatedDate = createdDate;
            NumberOfBooks = numberOfBooks;
            TotalPrice = totalPrice;
        }
    }
}
