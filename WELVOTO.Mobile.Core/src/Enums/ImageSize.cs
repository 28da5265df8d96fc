namespace WELVOTO.Mobile.Core.Enums
{
    /// <summary>
    /// Size of a generated video thumbnail.
    /// </summary>
    public enum ImageSize
    {
        Small,
        Medium,
        Normal
    }
}
