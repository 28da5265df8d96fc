/*
 * Provides one PropertyChangedEventArgs instance per property name, created once and reused, so
 * raising a change allocates nothing new. Each instance's PropertyName comes from nameof on its
 * own field, so the string always equals the field's identifier.
 */
using System.ComponentModel;

namespace WELVOTO.Mobile.Models.Constants
{
    /// <summary>
    /// Property-changed arguments raised by the request models; each carries its own name.
    /// </summary>
    public static class Api
    {
        /// <summary>
        /// PData only groups the instances and holds nothing else. A model raising one of these
        /// must have a property spelled exactly like the field, since listeners match on
        /// PropertyName.
        /// </summary>
        public static class PData
        {
            /// <summary>
            /// nameof here names this field, so PropertyName is "AddressCity". Renaming the field
            /// renames what is raised, and any listener matching the old spelling stops seeing the
            /// change.
            /// </summary>
            public static readonly PropertyChangedEventArgs AddressCity = new PropertyChangedEventArgs(nameof(AddressCity));
            public static readonly PropertyChangedEventArgs AddressCountry = new PropertyChangedEventArgs(nameof(AddressCountry));
            public static readonly PropertyChangedEventArgs AddressCountryCode = new PropertyChangedEventArgs(nameof(AddressCountryCode));
            public static readonly PropertyChangedEventArgs AddressLine1 = new PropertyChangedEventArgs(nameof(AddressLine1));
            public static readonly PropertyChangedEventArgs AddressLine2 = new PropertyChangedEventArgs(nameof(AddressLine2));
            /// <summary>
            /// AddressPostalCode and PostCode further down are distinct instances with distinct
            /// names, as are AddressCountryCode and CountryCode. Raising one does not notify a
            /// listener that watches the other.
            /// </summary>
            public static readonly PropertyChangedEventArgs AddressPostalCode = new PropertyChangedEventArgs(nameof(AddressPostalCode));
            public static readonly PropertyChangedEventArgs AddressState = new PropertyChangedEventArgs(nameof(AddressState));
            public static readonly PropertyChangedEventArgs AllStudents = new PropertyChangedEventArgs(nameof(AllStudents));
            public static readonly PropertyChangedEventArgs AllTeachers = new PropertyChangedEventArgs(nameof(AllTeachers));
            public static readonly PropertyChangedEventArgs AppId = new PropertyChangedEventArgs(nameof(AppId));
            /// <summary>
            /// The arguments carry only the property name and never its value, so raising CardToken
            /// passes no card data. A listener reads the new value from the sender.
            /// </summary>
            public static readonly PropertyChangedEventArgs CardToken = new PropertyChangedEventArgs(nameof(CardToken));
            public static readonly PropertyChangedEventArgs CountryCode = new PropertyChangedEventArgs(nameof(CountryCode));
            public static readonly PropertyChangedEventArgs DeviceId = new PropertyChangedEventArgs(nameof(DeviceId));
            public static readonly PropertyChangedEventArgs DeviceInfo = new PropertyChangedEventArgs(nameof(DeviceInfo));
            public static readonly PropertyChangedEventArgs Email = new PropertyChangedEventArgs(nameof(Email));
            public static readonly PropertyChangedEventArgs FirstName = new PropertyChangedEventArgs(nameof(FirstName));
            public static readonly PropertyChangedEventArgs Groups = new PropertyChangedEventArgs(nameof(Groups));
            public static readonly PropertyChangedEventArgs LastName = new PropertyChangedEventArgs(nameof(LastName));
            public static readonly PropertyChangedEventArgs Market = new PropertyChangedEventArgs(nameof(Market));
            public static readonly PropertyChangedEventArgs MemberCount = new PropertyChangedEventArgs(nameof(MemberCount));
            public static readonly PropertyChangedEventArgs Members = new PropertyChangedEventArgs(nameof(Members));
            public static readonly PropertyChangedEventArgs Message = new PropertyChangedEventArgs(nameof(Message));
            public static readonly PropertyChangedEventArgs Mobile = new PropertyChangedEventArgs(nameof(Mobile));
            public static readonly PropertyChangedEventArgs OrganisationName = new PropertyChangedEventArgs(nameof(OrganisationName));
            /// <summary>
            /// As with CardToken, only the name travels here, not the password.
            /// </summary>
            public static readonly PropertyChangedEventArgs Password = new PropertyChangedEventArgs(nameof(Password));
            public static readonly PropertyChangedEventArgs Position = new PropertyChangedEventArgs(nameof(Position));
            public static readonly PropertyChangedEventArgs PostCode = new PropertyChangedEventArgs(nameof(PostCode));
            public static readonly PropertyChangedEventArgs Reference = new PropertyChangedEventArgs(nameof(Reference));
            public static readonly PropertyChangedEventArgs ReferralCode = new PropertyChangedEventArgs(nameof(ReferralCode));
            public static readonly PropertyChangedEventArgs Source = new PropertyChangedEventArgs(nameof(Source));
            public static readonly PropertyChangedEventArgs Subject = new PropertyChangedEventArgs(nameof(Subject));
            public static readonly PropertyChangedEventArgs SubscriptionReference = new PropertyChangedEventArgs(nameof(SubscriptionReference));
            public static readonly PropertyChangedEventArgs Teachers = new PropertyChangedEventArgs(nameof(Teachers));
            public static readonly PropertyChangedEventArgs Telephone = new PropertyChangedEventArgs(nameof(Telephone));
            /// <summary>
            /// The type initializer builds every one of these static readonly fields once.
            /// PropertyChangedEventArgs offers no setter for PropertyName, so a single instance can
            /// be shared by every model and every raise.
            /// </summary>
            public static readonly PropertyChangedEventArgs Url = new PropertyChangedEventArgs(nameof(Url));
        }
    }
}
