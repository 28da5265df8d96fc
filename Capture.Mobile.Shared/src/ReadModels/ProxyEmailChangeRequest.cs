using System;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	/// <summary>
	/// A pending or resolved request to change a proxy's email; the two Guids are in different id
	/// spaces, so they must not be swapped.
	/// </summary>
	public class ProxyEmailChangeRequest
	{
		public Guid Id { get; set; }

		public DateTime RequestDate { get; set; }

		/// <summary>
		/// This is to be in the UserId (IIdentity) space
		/// </summary>
		public Guid CreatedByUserId { get; set; }

		/// <summary>
		/// This is to be in the ProxyId space
		/// </summary>
		public Guid ProxyId { get; set; }

		public string NewEmail { get; set; }

		public EmailChangeRequestStatus Status { get; set; }
	}
}
