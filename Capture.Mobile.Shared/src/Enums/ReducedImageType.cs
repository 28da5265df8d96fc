/*
 * Image size variants numbered 0 to 10; Original is 0, so default(ReducedImageType) is Original.
 */
namespace Capture.Mobile.Shared.Enums
{
    public enum ReducedImageType
    {
        Original = 0,
        Thumbnail = 1,
        Small = 2,
        Medium = 3,
        MediumLarge = 4,
        Large = 5,
        Dpi150X150Cropped = 6,
        PostViewOrg = 7,
        PlaybackPortrait = 8,
        SmallPortrait = 9,
        Video = 10
    }
}
