/*
 * Bundles an order's identifier, product type and product ids into fields fixed once by the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using WELVOTO.Mobile.Models.Constants;

namespace Capture.Mobile.Services.LocalModels.PhotoBook
{
    public class CreateNewOrder
    {
        public readonly Guid OrderId;
        public readonly Capture.Mobile.Shared.Enums.ProductType ProductType;
        /// <summary>
        /// Readonly pins only the reference: the caller's list is stored unchecked, may be null,
        /// and can still change through either reference.
        /// </summary>
        public readonly List<Guid> ProductIds;
        public CreateNewOrder(Guid orderId, Capture.Mobile.Shared.Enums.ProductType productType, List<Guid> productIds)
        {
            OrderId = orderId;
            ProductType = productType;
            ProductIds = productIds;
        }
    }
}
