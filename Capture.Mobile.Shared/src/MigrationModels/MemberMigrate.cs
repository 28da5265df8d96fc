/*
 * Carries one member's personal details, dates and group links for migration into an organisation.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.MigrationModels
{
    public class MemberMigrate
    {
        public Guid OrganisationId { get; set; }

        public string ForeName { get; set; }

        public string SurName { get; set; }

        /// <summary>
        /// Gender is a bool here, unlike the Gender enum used by MemberSummary.
        /// </summary>
        public bool Gender { get; set; }

        public DateTime DateOfBirth { get; set; }

        public DateTime DateJoined { get; set; }

        /// <summary>
        /// Only the leaving date is nullable; birth and joining dates must carry a value.
        /// </summary>
        public DateTime? DateLeft { get; set; }

        public string ReferenceId { get; set; }

        public string OtherInfo { get; set; }

        public string SpecialRequirements { get; set; }

        public bool IsEnabled { get; set; }

        public IList<Guid> GroupIds { get; set; }
    }
}
