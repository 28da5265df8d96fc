/*
 * Holds four address strings; any of them may be null.
 */
namespace Capture.Mobile.Shared.WriteModels
{
    public class UpdateOrganisationAddress
    {
        public string AddressLine1 { get; set; }
        
        public string AddressLine2 { get; set; }
        
        public string AddressTown { get; set; }
        
        public string AddressPostCode { get; set; }
    }
}
