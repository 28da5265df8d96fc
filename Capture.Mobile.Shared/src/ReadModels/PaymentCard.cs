/*
 * Summary of one payment card: brand, last four digits, description, holder name, country, and
 * expiry month and year as integers.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    public class PaymentCard
    {
        public string Id { get; set; }
        public string Brand { get; set; }
        public string Last4Digits { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string Country { get; set; }
        public int ExpiryMonth { get; set; }
        public int ExpiryYear { get; set; }
    }
}
