/*
 * Positions take implicit values, from Owner at zero to Other at six.
 */
namespace Capture.Mobile.ViewModels
{
    public enum OrganisationPosition
    {
        Owner,
        Manager,
        Teacher,
        Practitioner,
        Consultant,
        Student,
        Other
    }
}
