/*
 * Immutable pairing of a product id and type with a quantity.
 */
using System;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class ProductItem
	{
		public ProductItem(Guid productId, ProductType productType, uint? quantity = null)
		{
			ProductId = productId;
			ProductType = productType;
			// A missing quantity defaults to 1, while an explicit 0 is kept as 0.
			Quantity = (uint)(quantity.HasValue ? quantity.Value : 1);
		}

		public readonly Guid ProductId;
		public readonly ProductType ProductType;
		public readonly uint Quantity;
	}
}
