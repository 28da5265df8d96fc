using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
	/// <summary>
	/// A member as seen by a parent (proxy), with their links to organisations.
	/// </summary>
	public class ProxyMemberSummary : IStatefulItem
	{
		public ProxyMemberSummary()
		{
			// Created empty, so lookups work on a new instance;
			// PendingOrganisationConnectionRequests is not initialised and may be null.
			LinkedOrganisationMembers = new Dictionary<Guid, KeyValuePair<Guid, MemberConnectionState>>();
		}

		public Guid Id { get; set; }

		public string Forename { get; set; }

		public string Surname { get; set; }

		public DateTime DateOfBirth { get; set; }

		public Gender Gender { get; set; }

		/// <summary>
		/// Key is organisationId, Value Key is OrganisationMemberId, Value Value is MemberConnectionState
		/// </summary>
		public Dictionary<Guid, KeyValuePair<Guid, MemberConnectionState>> LinkedOrganisationMembers { get; set; }

		/// <summary>
		/// When requesting a connection, the value is put into the Linked dictionary with the Guid being the new organisation Id. (as we dont know the org member Id yet)
		/// When the request is outstanding, we store the organisationId here. When the organisation confirm a connection request, the new memberId is then sent up, and will be added/correlated into the Linked Dictionary.
		/// </summary>
		public List<Guid> PendingOrganisationConnectionRequests { get; set; }

		public DateTime DateCreated { get; set; }

		public Guid ProxyId { get; set; }

		public Avatar Avatar { get; set; }

		public bool IsDeleted { get; set; }
	}
}
