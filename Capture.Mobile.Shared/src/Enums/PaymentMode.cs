/*
 * How a payment was made: Online is 0 and Unknown is 7.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum PaymentMode
	{
		Online = 0,
		BankTransfer = 1,
		DebitCard = 2,
		CreditCard = 3,
		Cash = 4,
		Cheque = 5,
		Other = 6,
		Unknown = 7
	}
}
