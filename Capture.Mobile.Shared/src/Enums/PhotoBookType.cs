/*
 * Photo book formats; the only member, A4LandscapeHardCoverBook, is 0.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum PhotoBookType
	{
		A4LandscapeHardCoverBook = 0
	}
}
