/*
 * Names a product, its type and an unsigned quantity. The readonly fields are set only in the
 * constructor, so an instance cannot change after it is built.
 */
using System;

using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.WriteModels
{
    public class ProductToAdd
    {
        public readonly ProductType ProductType;

        public readonly Guid ProductId;

        public readonly uint Quantity;

        public ProductToAdd(ProductType productType, Guid productId, uint quantity)
        {
            ProductType = productType;
            ProductId = productId;
            Quantity = quantity;
        }
    }
}
