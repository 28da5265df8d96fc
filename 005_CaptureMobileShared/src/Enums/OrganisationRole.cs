namespace Capture.Mobile.Shared.Enums
{
    /// <summary>
    /// Starts at 1, so a zero value is not a valid role.
    /// </summary>
    public enum OrganisationRole
    {
        Admin = 1,
        SeniorTeacher = 2,
        Teacher = 3,
        TeachingAssistant = 4,
        Parent = 5,
        AdminFull = 6
    }
}
