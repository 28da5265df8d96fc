/*
 * Names one attainment level with its short sort order and a deletion flag.
 */
using System;

namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class TargetTreeAttainmentLevel
    {
        public Guid AttainmentLevelId { get; set; }

        public string Name { get; set; }

        public short Order { get; set; }

        public bool IsDeleted { get; set; }
    }
}
