/*
 * Organisation kinds: Nursery at 0 is the default, then Childminder, School and Club.
 */
namespace Capture.Mobile.Shared.Enums
{
    public enum OrganisationType
    {
        Nursery = 0,
        Childminder = 1,
        School = 2,
        Club = 3
    }
}
