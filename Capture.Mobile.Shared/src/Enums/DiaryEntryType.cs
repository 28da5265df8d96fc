/*
 * Diary entry kinds: Unknown is 0, then General through Nappy at 6.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum DiaryEntryType
	{
		Unknown = 0,
		General = 1,
		Arrival = 2,
		Departure = 3,
		Food = 4,
		Sleep = 5,
		Nappy = 6
	}
}
