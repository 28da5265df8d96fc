/*
 * Shares login, profile, role and status fields across the two migrated user kinds, which differ
 * only in the id list each adds.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.MigrationModels
{
    /// <summary>
    /// Abstract, so only the subclasses below can be created.
    /// </summary>
    public abstract class UserMigrate
    {
        public Guid OrganisationId { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public string ForeName { get; set; }

        public string SurName { get; set; }

        public int Salutation { get; set; }

        public ICollection<OrganisationRole> Roles { get; set; }

        public DateTime DateCreated { get; set; }

        public bool IsEnabled { get; set; }
    }

    /// <summary>
    /// Employees add a list of group ids.
    /// </summary>
    public class EmployeeMigrate : UserMigrate
    {
        public IList<Guid> GroupIds { get; set; }
    }

    /// <summary>
    /// Proxies add a list of member ids.
    /// </summary>
    public class ProxyMigrate : UserMigrate
    {
        public IList<Guid> MemberIds { get; set; }
    }
}
