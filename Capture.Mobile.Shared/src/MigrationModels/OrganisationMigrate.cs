/*
 * Describes an organisation, its first user's login and profile, and its subscription for
 * migration, plus a response type holding organisation, user and employee ids.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.MigrationModels
{
	public class OrganisationMigrateResponse
	{			
        public Guid OrganisationId { get; set; }
        public Guid UserId { get; set; }
        public Guid EmployeeId { get; set; }
	}

	public class OrganisationMigrate
	{	
        public string OrganisationName { get; set; }
        public string Url { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// CreationDate and ExpiryDate are non-nullable, so both must be set.
        /// </summary>
        public DateTime CreationDate { get; set; }
        public DateTime ExpiryDate { get; set; }
        public bool IsActive { get; set; }
        public ChargebeeSubscription ChargebeeSubscription { get; set; }
        public string Telephone { get; set; }
        public string PostCode { get; set; }
        public string Reference { get; set; }
        public string ReferralCode { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ForeName { get; set; }
        public string SurName { get; set; }
        /// <summary>
        /// Salutation is a raw int here, while EmployeeSummary uses the SalutationType enum.
        /// </summary>
        public int Salutation { get; set; }
        /// <summary>
        /// Roles granted to the user named by UserName within this organisation.
        /// </summary>
        public IList<OrganisationRole> UserRoles { get; set; }
        public string UserEmail { get; set; }
        public DateTime UserDateCreated { get; set; }
	}

    /// <summary>
    /// Subscription id with its type and status, embedded in OrganisationMigrate.
    /// </summary>
    public class ChargebeeSubscription
    {
        public string SubscriptionId { get; set; }
        public ChargebeeSubscriptionType SubscriptionType { get; set; }
        public CustomerSubscriptionStatus Status { get; set; }
    }
}
