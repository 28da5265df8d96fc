/*
 * Read model of a proxy user's profile: names, contact details and whether each is confirmed,
 * accepted terms, promotional consent, notification and password flags, the proxy members it holds
 * and what it has liked.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
	/// <summary>
	/// To be used within authentication flow - effectively the Read side of any write-side guids like an Organisation/EmployeeId!
	/// </summary>
	public class ProxySummary : IStatefulItem
	{
		public Guid Id { get; set; }

		public Guid UserId { get; set; }

		public string Forename { get; set; }

		public string Surname { get; set; }

		public string Email { get; set; }

		public Avatar Avatar { get; set; }

		/// <summary>
		/// ProxyMembers and Likes have no initialiser, so both are null until assigned.
		/// </summary>
		public List<Guid> ProxyMembers { get; set; }

		public string MobileNumber { get; set; }

		public SalutationType Salutation { get; set; }

		public bool EmailConfirmed { get; set; }

		public bool MobileNumberConfirmed { get; set; }

		public string AcceptedTermsAndConditionsVersion { get; set; }

		/// <summary>
		/// For both promotional consents, null is a third state distinct from an explicit false.
		/// </summary>
		public bool? AcceptedPromotionalContactByEmail { get; set; }

		public bool? AcceptedPromotionalContactByMobile { get; set; }

		public DateTime? MobileConfirmationCodeSentTimestamp { get; set; }

		public DateTime? ConfirmationEmailSentTimestamp { get; set; }

		public bool DonotReceiveNotificationByEmail { get; set; }

		public bool PasswordChangeRequired { get; set; }

		public Dictionary<Guid, ItemType> Likes { get; set; }
	}
}
