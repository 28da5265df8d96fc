/*
 * Read model of one order: creator and creation time, status, product list, delivery address,
 * payment request id, and the delivery fee, price before VAT and VAT as separate decimals. No
 * total is computed here, and Products has no initial value.
 */
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Models.Transport;
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels
{
    public class OrderDetail : IStatefulItem
    {
        public Guid Id { get; set; }
        public Guid CreatedByUserId { get; set; }
        public DateTime? CreatedDate { get; set; }
        public OrderStatus OrderStatus { get; set; }
        public List<ProductItem> Products { get; set; }
        public AddressDetails AddressDetails { get; set; }
        public Guid PaymentRequestId { get; set; }
        public decimal DeliveryFee { get; set; }
        public decimal PriceExcludingVat { get; set; }
        public decimal Vat { get; set; }
    }
}
