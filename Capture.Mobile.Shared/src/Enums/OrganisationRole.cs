/*
 * Organisation roles numbered explicitly from 1 to 21, and no member is 0, so
 * default(OrganisationRole) has no name; because each number is fixed, reordering the lines keeps
 * stored values.
 */
namespace Capture.Mobile.Shared.Enums
{
    public enum OrganisationRole
    {
        Admin = 1,
        SeniorTeacher = 2,
        Teacher = 3,
        TeachingAssistant = 4,
        Parent = 5,
        AdminFull = 6,
        Carer = 7,
        CarerManagement = 8,
        ClockOnOff = 9,
        CompanyAdmin = 10,
        Coordinator = 11,
        CredentialOwner = 12,
        Director = 13,
        IntranetAdmin = 14,
        Investigator = 15,
        PhotoBook = 16,
        PhotoBookCloudEditor = 17,
        PracticeNurses = 18,
        Publisher = 19,
        SchoolUser = 20,
        SuperUser = 21
    }
}
