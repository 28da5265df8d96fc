/*
 * Fixed message keys, each made of a User prefix and a dot-separated name.
 */
namespace Capture.Mobile.Shared.Transport
{
    public class ResponseMessages
    {
        public const string SentLinkToMobile = "User.SentLinkToMobile";
        public const string SentLinkToEmail = "User.SentLinkToEmail";
        public const string BothOptionsConfirmed = "User.BothOptionsConfirmed";
    }
}
