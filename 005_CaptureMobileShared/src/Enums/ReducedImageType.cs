namespace Capture.Mobile.Shared.Enums
{
    /// <summary>
    /// The sizes run from Thumbnail (1) up to Large (5). Original (0) is the unresized image.
    /// </summary>
    public enum ReducedImageType
    {
        Original = 0,
        Thumbnail = 1,
        Small = 2,
        Medium = 3,
        MediumLarge = 4,
        Large = 5
    }
}
