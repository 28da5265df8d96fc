/*
 * Immutable pricing view of an order: status, products, address, and the shipping, product,
 * pre-VAT total and VAT amounts.
 */
using Capture.Mobile.Shared.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels
{
    public class OrderPaymentDetail
    {
        public Guid Id { get; } 
        public OrderStatus Status { get; }
        public List<ProductPaymentDetail> Products { get; }
        public AddressDetails Address { get; }
        public decimal ShippingPrice { get; }
        public decimal ProductsPrice { get;  }
        public decimal TotalPriceExcludingVat { get; }
        public decimal Vat { get; }

        /// <summary>
        /// Stores the amounts as given and does not check that shipping plus products equals the
        /// total. A null product list is replaced with an empty one, so Products is never null
        /// after construction.
        /// </summary>
        public OrderPaymentDetail(Guid id, OrderStatus status, List<ProductPaymentDetail> products, AddressDetails address, decimal shippingPrice, decimal productsPrice, decimal totalPriceExcludingVat, decimal vat)
        {
            Id = id;
            Status = status;
            Products = products ?? new List<ProductPaymentDetail>();
            Address = address;
            ShippingPrice = shippingPrice;
            ProductsPrice = productsPrice;
            TotalPriceExcludingVat = totalPriceExcludingVat;
            Vat = vat;
        }
    }
}
