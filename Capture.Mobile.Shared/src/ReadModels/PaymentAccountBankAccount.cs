/*
 * Details of one bank account: bank name, holder, country, currency, last four digits, business
 * name, tax id and address, the individual's name, address and birth date, and a status. Type and
 * Status are plain strings rather than enums, so their values are whatever the source sends.
 */
using System;

namespace Capture.Mobile.Shared.ReadModels
{
    public class PaymentAccountBankAccount
    {
        public string Id { get; set; }
        public string BankName { get; set; }
        public string AccountHolder { get; set; }
        public string Country { get; set; }
        public string Currency { get; set; }
        public string Last4 { get; set; }
        public string BusinessName { get; set; }
        public string BusinessTaxId { get; set; }
        public string BusinessAddressline1 { get; set; }
        public string BusinessAddressCity { get; set; }
        public string Type { get; set; }
        public string BusinessAddressPostalCode { get; set; }
        public string Forename { get; set; }
        public string Surname { get; set; }
        public string AddressCity { get; set; }
        public string AddressPostalCode { get; set; }
        public string AddressLine1 { get; set; }
        public DateTime DateOfBirth { get; set; }
        public string Status { get; set; }
    }
}
