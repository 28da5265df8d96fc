/*
 * Immutable pricing line for one product: its type, id and quantity, whether it can be ordered
 * yet, and a base price and an additional price, all stored exactly as passed with no checks.
 */
using Capture.Mobile.Shared.Enums;
using System;

namespace Capture.Mobile.Shared.ReadModels
{
	public class ProductPaymentDetail
	{
		public ProductPaymentDetail(
			ProductType productType,
			Guid productId,
			uint quantity,
			bool isReadyToOrder,
			decimal basePrice,
			decimal additionalPrice)
		{
			ProductType = productType;
			ProductId = productId;
			Quantity = quantity;
			IsReadyToOrder = isReadyToOrder;
			BasePrice = basePrice;
			AdditionalPrice = additionalPrice;
		}

		public ProductType ProductType { get; }

		public Guid ProductId { get; }

		public uint Quantity { get; }

		public bool IsReadyToOrder { get; }

		public decimal BasePrice { get; }

		public decimal AdditionalPrice { get; }
	}
}
