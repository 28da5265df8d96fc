/*
 * Flag set of channels; Email | Mobile gives 3, meaning both.
 */
using System;

namespace Capture.Mobile.Shared.Enums
{
	[Flags]
	public enum CommunicationMedium
	{
		None = 0,
		Email = 1,
		Mobile = 2
	}
}
