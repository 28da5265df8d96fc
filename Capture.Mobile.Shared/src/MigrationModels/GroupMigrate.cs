/*
 * Carries a group's name, reference, notes, summary and deletion flag for migration into a given
 * organisation.
 */
using System;

namespace Capture.Mobile.Shared.MigrationModels
{
    public class GroupMigrate
    {
        public Guid OrganisationId { get; set; }

        public string Name { get; set; }

        public string Reference { get; set; }

        public string Notes { get; set; }

        public string Summary { get; set; }

        public bool IsDeleted { get; set; }
    }
}
