/*
 * Role codes are numbered from one, so the default zero names no role.
 */
namespace Capture.Mobile.ViewModels
{
    public enum LegacyRoles
    {
            AdminSchool = 1,
            AdminMini = 2,
            AdminFull = 3,
            Teacher = 4,
            SeniorTeacher = 5,
            Parent = 6
    }
}
