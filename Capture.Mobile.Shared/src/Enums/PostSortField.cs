using System;

namespace Capture.Mobile.Shared.Enums
{
	/// <summary>
	/// DateTime (0) is the default sort key.
	/// </summary>
	public enum PostSortField
	{
		DateTime = 0,
		CreatedDate = 1,
		DateModified = 2
	}
}
