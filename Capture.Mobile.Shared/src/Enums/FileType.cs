/*
 * Kinds of stored file: Unknown is 0 and Document is 4.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum FileType
	{
        Unknown = 0,
		Video = 1,
		Audio = 2,
		Image = 3,
		Document = 4
	}
}
