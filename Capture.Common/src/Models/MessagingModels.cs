/*
 * Message list kinds and SMS error codes; SmsError has no zero member.
 */
namespace Capture.Common.Models
{
    public enum MessageListType
    {
        Received,
        Sent,
        Draft,
        Outbox
    }

    public enum SmsError
    {
        InvalidNumber = 1,
        DoNotDisturb,
    }

}
