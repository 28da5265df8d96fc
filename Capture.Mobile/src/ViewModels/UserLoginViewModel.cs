/*
 * Plain result of a login attempt: the auth token, the user's organisation roles and any error
 * message, with no change notification.
 */
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Models.BaseClasses;

namespace Capture.Mobile.ViewModels
{
    public class UserLoginViewModel
    {
        public string AuthToken { get; set; }

        public IEnumerable<OrganisationRole> Roles { get; set; }

        public string ErrorMessage { get; set; }
    }
}
