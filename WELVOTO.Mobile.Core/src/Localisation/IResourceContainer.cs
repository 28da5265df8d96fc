/*
 * Looks up localised strings by key within one identified resource set.
 */
namespace WELVOTO.Mobile.Core.Localisation
{
    public interface IResourceContainer
    {
        string ResourceId { get; }

        string GetString(string key);
    }
}
