/*
 * Error codes for device registration, each string being "DeviceRegistration." followed by its
 * constant's name, so callers can compare a returned code with these fields.
 */
namespace Capture.Mobile.Shared.Validation
{
	/// <summary>
	/// Members are const, so their text is compiled into callers; changing a value means rebuilding
	/// those assemblies.
	/// </summary>
	public static class DeviceRegistrationError
	{
		public const string DeviceAlreadyRegistered = "DeviceRegistration.DeviceAlreadyRegistered";
		public const string DeviceNotRegistered = "DeviceRegistration.DeviceNotRegistered";
		public const string DeviceBanned = "DeviceRegistration.DeviceBanned";
		public const string InvalidRegistrationCode = "DeviceRegistration.InvalidRegistrationCode";
		public const string UnknownRegistrationCode = "DeviceRegistration.UnknownRegistrationCode";
		public const string NoDataSent = "DeviceRegistration.NoDataSent";
		public const string RegistrationAlreadyStarted = "DeviceRegistration.RegistrationAlreadyStarted";
		public const string RegistrationNotRunning = "DeviceRegistration.RegistrationNotRunning";
        public const string InvalidOrganisationId = "DeviceRegistration.InvalidOrganisationId";
	}
}
