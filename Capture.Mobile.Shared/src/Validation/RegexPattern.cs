namespace Capture.Mobile.Shared.Validation
{
    /// <summary>
    /// Various strings used in regex
    /// Pattern section constants are really short and ugly so try and keep the variable names as descriptive as possible
    /// 
    /// This is quite a useful article for explaining regex: http://www.regular-expressions.info/javascript.html
    /// </summary>
    public static class RegexPattern
    {
        /// <summary>
        /// Regex pattern used to validate the user name
        /// ^ ensures there are no other characters at the begining of the string
        /// \w contains a to z, A to Z, and numerics, underscore, _
        /// \- contains hyphen, -
        /// \@ contains @
        /// \. contains .
        /// \' contains '
        /// \ _ contains space
        /// {1,} ensures that what preceedes can only be repeated at least once with any ammount after that allowed
        /// </summary>
        public const string Username = @"^[\w\-\@\.\'\ _]{1,}$";

        /// <summary>
        /// Regex pattern used to validate the email
        /// </summary>
        public const string Email = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

        /// <summary>
        /// Regex pattern used to validate the password
        /// ^ ensures there are no other characters at the begining of the string
        /// .  any character
        /// {8,} a total of 8 or more of the preceeding value
        /// $ ensures there are no other characters at the end of the string
        /// </summary>
        public const string Password = @"^.{8,}$";

        /// <summary>
        /// Regex pattern used to validate label part of url
        /// ^ ensures there are no other characters at the begining of the string
        /// {1,63} a total of between 1 and 63 of digits, a to z, A to Z and dash
        /// </summary>
        public const string UrlLabel = @"^[0-9a-zA-Z-]{1,63}$";

        /// <summary>
        /// Accepts an 11-digit number starting with 07, with optional brackets around the first
        /// five digits and optional single spaces. For example, "07123 456 789" and "(07123)456789"
        /// both match.
        /// </summary>
        public const string MobileNumber = @"^(\(?07\d{3}\)?)\s?\d{3}\s?\d{3}$";

        /// <summary>
        /// Regex pattern used to validate web url
        /// </summary>
        public const string WebUrl = @"^((http(s)?):\/\/)?(www\.)?[-a-zA-Z0-9@:%._\+~#=]{1,128}\.[a-z]{2,6}\b([-a-zA-Z0-9@:%_\+.~#?&//=]*)$";
    }
}
