/*
 * Declares order operations: listing, fetching one, creating, adding a delivery address and
 * paying.
 */
using Capture.Mobile.Services.LocalModels.PhotoBook;
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
	public interface IOrderService
	{
		Task<List<OrderDetail>> ListOrders();
		Task<bool> CreateOrder(CreateNewOrder newOrder);
		Task<bool> AddAddressForOrder(Guid orderId, Services.LocalModels.CreateAddress address);
		Task<bool> PayForOrder(Guid organisationId, Guid orderId, string paymentDescription);
		Task<OrderDetail> GetOrder(Guid orderId);
		/// <summary>
		/// PayForOrder needs an organisation id and returns only a bool, while finalising returns a
		/// PaymentIntent instead.
		/// </summary>
		Task<PaymentIntent> FinaliseOrder(Guid orderId, string paymentDescription);
	}
}
