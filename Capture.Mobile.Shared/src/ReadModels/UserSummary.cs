/*
 * Read model of an organisation user: names, email, enabled, deleted and PIN flags, roles, profile
 * image id, and optional links to an employee and a proxy, both null when absent.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
	public class UserSummary : IStatefulItem
	{
		public UserSummary()
		{
			// Roles starts empty rather than null.
			Roles = new List<OrganisationRole>();
		}

		public Guid Id { get; set; }

		public Guid OrganisationId { get; set; }

		public Guid? EmployeeId { get; set; }

		public Guid? ProxyId { get; set; }

		public string Forename { get; set; }

		public string Surname { get; set; }

		public string Email { get; set; }

		public bool IsEnabled { get; set; }

		public bool IsDeleted { get; set; }

		public bool PinSet { get; set; }

		public List<OrganisationRole> Roles { get; set; }

		public Guid? ProfileImageArtifactId { get; set; }

		public string IntercomUserHash { get; set; }
	}
}
