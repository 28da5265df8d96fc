/*
 * Switchable product features numbered 0 to 7, starting with EmployeeSMSValidation.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum Feature
	{
		EmployeeSMSValidation = 0,
		ProxySMSValidation = 1,
		BusTracker = 2,
		Messaging = 3,
		Payments = 4,
		PhotoBook = 5,
        Sms = 6,
        Email = 7
    }
}
