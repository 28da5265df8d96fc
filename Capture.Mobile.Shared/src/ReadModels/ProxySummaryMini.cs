/*
 * Holds two lightweight types: MessageRecipient, which tracks one recipient's read state and
 * optional reply id, and ProxySummaryMini, a cut-down ProxySummary for lists. The copying
 * constructor takes the profile and contact fields from a ProxySummary and attaches
 * caller-supplied connection data, leaving out its members, likes, consents and timestamps.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class MessageRecipient
	{
		public Guid UserId { get; set; }
		public bool IsEmployee { get; set; }
		public bool Read { get; set; }
		public Guid? RepliedId { get; set; }
	}
	/// <summary>
	/// This has been designed for minimal network usage when a list is required
	/// </summary>
	public class ProxySummaryMini
	{
		public Guid Id { get; set; }

		public Guid UserId { get; set; }

		public string Forename { get; set; }

		public string Surname { get; set; }

		public string Email { get; set; }

		public Avatar Avatar { get; set; }

		public string MobileNumber { get; set; }

		public SalutationType Salutation { get; set; }

		public bool EmailConfirmed { get; set; }

		public bool MobileNumberConfirmed { get; set; }

		public List<Guid> ConnectedProxyMemberIds { get; set; }

		public List<KeyValuePair<Guid, MemberConnectionState>> ConnectionStatus { get; set; }

		/// <summary>
		/// Leaves every field at its default, so both lists are null.
		/// </summary>
		public ProxySummaryMini()
		{
		}

		/// <summary>
		/// Throws NullReferenceException if proxySummary is null; both lists are kept by reference,
		/// not copied, and connectedStatus defaults to null, which leaves ConnectionStatus null.
		/// </summary>
		public ProxySummaryMini(ProxySummary proxySummary, List<Guid> connectedProxyMemberIds, List<KeyValuePair<Guid, MemberConnectionState>> connectedStatus = null)
		{
			Id = proxySummary.Id;
			UserId = proxySummary.UserId;
			Forename = proxySummary.Forename;
			Surname = proxySummary.Surname;
			Email = proxySummary.Email;
			Avatar = proxySummary.Avatar;
			MobileNumber = proxySummary.MobileNumber;
			Salutation = proxySummary.Salutation;
			EmailConfirmed = proxySummary.EmailConfirmed;
			MobileNumberConfirmed = proxySummary.MobileNumberConfirmed;
			ConnectedProxyMemberIds = connectedProxyMemberIds;
			ConnectionStatus = connectedStatus;
		}
	}
}
