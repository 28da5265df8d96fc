/*
 * Holds employee error codes as const strings. The outer keys use the "Employee." prefix.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class EmployeeError
    {
        public const string AlreadyCreated = "Employee.AlreadyCreated";
        
        public const string NotCreated = "Employee.NotCreated";
        
        public const string NotFound = "Employee.NotFound";
        
        /// <summary>
        /// Deleted and Disabled are separate keys, so a caller can tell the two account states
        /// apart.
        /// </summary>
        public const string Deleted = "Employee.Deleted";

        public const string Disabled = "Employee.Disabled";

        /// <summary>
        /// The nested class keeps qualification keys under a three-part "Employee.Qualification."
        /// prefix. Its field names repeat some outer names, such as AlreadyCreated, and are told
        /// apart only by the class they are reached through.
        /// </summary>
        public class Qualification
        {
            public const string AlreadyCreated = "Employee.Qualification.AlreadyCreated";
            
            public const string NotCreated = "Employee.Qualification.NotCreated";
            
            public const string TitleRequired = "Employee.Qualification.TitleRequired";

            public const string TitleTooLong = "Employee.Qualification.TitleTooLong";
            
            public const string IdNotValid = "Employee.Qualification.IdNotValid";
            
            public const string DateNotValid = "Employee.Qualification.DateNotValid";
        }
    }
}
