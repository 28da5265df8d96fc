/*
 * Product kinds: None is 0 and PhotoBook implicitly takes 1.
 */
namespace Capture.Mobile.Shared.Enums
{
	public enum ProductType
	{
		None = 0,
        PhotoBook
	}
}
