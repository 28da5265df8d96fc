/*
 * Positions within an organisation: Unknown is 0, then Owner at 1 through Other at 7.
 */
namespace Capture.Mobile.Shared.Enums
{
    public enum OrganisationPosition
    {
        Unknown = 0,
        Owner = 1,
        Manager = 2,
        Teacher = 3,
        Practitioner = 4,
        Consultant = 5,
        Student = 6,
        Other = 7
    }
}
