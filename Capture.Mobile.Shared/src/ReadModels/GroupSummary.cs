/*
 * Describes a group in an organisation with its type, active flag, text fields and the member and
 * employee ids it contains.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
    public class GroupSummary : IStatefulItem
    {
        public Guid Id { get; set; }
        public GroupType GroupType { get; set; }
        public string GroupName { get; set; }
        public Guid OrganisationId { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Members and Employees hold ids only, not summaries.
        /// </summary>
        public List<Guid> Members { get; set; }
        public List<Guid> Employees { get; set; }
        public string Notes { get; set; }
        public string Summary { get; set; }
        public string Reference { get; set; }

        /// <summary>
        /// Starts both id lists empty rather than null.
        /// </summary>
        public GroupSummary()
        {
            Members = new List<Guid>();
            Employees = new List<Guid>();
        }
    }
}
