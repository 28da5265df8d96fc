/*
 * Flag set of post filters; Mine | SharedWithMe gives 3, which includes both.
 */
using System;

namespace Capture.Mobile.Shared.Enums
{
	[Flags]
	public enum PostFilterOptions
	{
		Mine = 1,
		SharedWithMe = 2,
		SharedWithGroupsIBelongTo = 4,
		Others = 8,
		All = 16
	}
}
