/*
 * Message sort keys; DateTime at 0 is the only one and the default.
 */
using System;

namespace Capture.Mobile.Shared.Enums
{
	public enum MessageSortField
	{
		DateTime = 0
	}
}
