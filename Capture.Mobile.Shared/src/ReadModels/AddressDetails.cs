/*
 * Postal address together with the recipient's first and last name, filled in through one
 * constructor.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    public class AddressDetails
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressPostalCode { get; set; }
        public string AddressCity { get; set; }
        public string AddressState { get; set; }
        public string AddressCountry { get; set; }
        public string AddressCountryCode { get; set; }

        /// <summary>
        /// Stores the nine arguments unchecked, in the same order as the properties are declared.
        /// The properties keep public setters, so any value can still be changed afterwards.
        /// </summary>
        public AddressDetails(string firstName, string lastName, string addressLine1, string addressLine2, string addressPostalCode, string addressCity, string addressState, string addressCountry, string addressCountryCode)
        {
            this.FirstName = firstName;
            this.LastName = lastName;
            this.AddressLine1 = addressLine1;
            this.AddressLine2 = addressLine2;
            this.AddressPostalCode = addressPostalCode;
            this.AddressCity = addressCity;
            this.AddressState = addressState;
            this.AddressCountry = addressCountry;
            this.AddressCountryCode = addressCountryCode;
        }
    }
}
