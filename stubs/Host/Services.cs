// Stand-ins for two services that the Android head registers: the card tokeniser
// (StripeServiceImpl, registered by MainActivity), which declines every card, since a billing
// service can't be had here, unless a test's own call sets Pays; and the phone's language
// (ILocalise), which is this machine's current culture.
using System;
using WELVOTO.Mobile.Core.DependencyServices;

namespace Capture.Host
{
    public sealed class StripeHelper : IStripeHelper
    {
        /// <summary>Set only by a test: cards are then taken.</summary>
        public static bool Pays { get; set; }

        public string CreateToken(string cardNumber, int expMonth, int expYear, string cvc, string publishableKey, ref bool hasError)
        {
            if (!Pays)
            {
                hasError = true;
                throw new InvalidOperationException("Your card was declined.");
            }
            return "tok_" + Guid.NewGuid().ToString("N");
        }
    }

    /// <summary>The phone's language: this machine's current culture.</summary>
    public sealed class Localise : ILocalise
    {
        public System.Globalization.CultureInfo GetCurrentCultureInfo() => System.Globalization.CultureInfo.CurrentCulture;
    }
}
