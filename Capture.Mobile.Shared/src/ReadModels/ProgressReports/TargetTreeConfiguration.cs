/*
 * Holds integer settings for age band and category start levels, a uniform-bands flag and level
 * numbers to skip.
 */
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class TargetTreeConfiguration
    {
        public int AgeBandLevel { get; set; }

        public int CategoryStartLevel { get; set; }

        public bool UniformAgeBands { get; set; }

        public IList<int> SkipLevels { get; set; }
    }
}
