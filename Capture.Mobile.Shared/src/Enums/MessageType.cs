/*
 * Message kinds from Message at 0 to QuestionResponse at 6; default(MessageType) is Message.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum MessageType
	{
        Message = 0,
        Announcement = 1,
        Alert = 2,
        PaymentRequest = 3,
        Event = 4,
        Question = 5,
        QuestionResponse = 6
	}
}
