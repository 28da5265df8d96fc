/*
 * Holds an employee's profile, login state, roles, group and key-member links, likes and
 * notification settings as read by the app.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
    public class EmployeeSummary : IStatefulItem
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public SalutationType Salutation { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Joins the two names with a space; a null part counts as empty, so "Ann" and null give
        /// "Ann " and two nulls give a single space.
        /// </summary>
        public string DisplayName { get => FirstName + " " + LastName; }
        public bool IsEnabled { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsApproved { get; set; }
        public bool PINSet { get; set; }
        public Avatar Avatar { get; set; }
        public string AvatarBackgroundColor { get; set; }
        public List<OrganisationRole> Roles { get; set; }
        public List<Guid> GroupIds { get; set; }
        public List<Guid> KeyMemberIds { get; set; }
        /// <summary>
        /// Likes is not created by the constructor and stays null until assigned.
        /// </summary>
        public Dictionary<Guid, ItemType> Likes { get; set; }
        public string AcceptedTermsAndConditionsVersion { get; set; }
        public bool DonotReceiveNotificationByEmail { get; set; }
        public bool PasswordChangeRequired { get; set; }

        /// <summary>
        /// Creates the role and id lists so callers can add to them without null checks.
        /// </summary>
        public EmployeeSummary()
        {
            Roles = new List<OrganisationRole>();
            GroupIds = new List<Guid>();
            KeyMemberIds = new List<Guid>();
        }
    }
}
