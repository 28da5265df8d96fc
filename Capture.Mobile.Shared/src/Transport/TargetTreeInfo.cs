/*
 * Extra tree details: an optional organisation id and age band level, the attainment levels, and a
 * deleted flag.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.Transport
{
    public class TargetTreeInfo
    {
        public Guid? OrganisationId { get; set; }

        public int? AgeBandLevel { get; set; }

        public List<AttainmentLevelTransport> AttainmentLevels { get; set; }

        public bool IsDeleted { get; set; }
    }
}
