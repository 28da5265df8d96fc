/*
 * Flag set of message recipients; Admins | KeyEmployees gives 3, meaning both.
 */
using System;

namespace Capture.Mobile.Shared.Enums
{
	[Flags]
    public enum MessageToOrganisationRecipientType
	{
        NotSpecified = 0,
        Admins = 1,
        KeyEmployees = 2
	}
}
