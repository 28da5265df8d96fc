/*
 * Flag set of callback handlers; Stripe is 1, and Unknown 0 means none.
 */
using System;

namespace Capture.Mobile.Shared.Enums
{
	[Flags]
	public enum CallbackHandler
	{
		Unknown = 0,
		Stripe = 1,
	}
}
