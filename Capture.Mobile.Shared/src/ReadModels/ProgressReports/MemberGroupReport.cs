/*
 * Pairs one curriculum tree with the classes a report covers.
 */
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class MemberGroupReport
    {
        public TargetTree Curriculum { get; set; }

        public List<MemberGroup> Classes { get; set; }
    }
}
