/*
 * Describes a curriculum for reports: its name, age band settings and levels, attainment levels,
 * nested categories and learning objectives.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class TargetTree
    {
        public Guid CurriculumId { get; set; }

        public string Name { get; set; }

        public bool IncludeAgeBands { get; set; }

        public bool UniformAgeBands { get; set; }

        /// <summary>
        /// AgeBands holds band names as bare strings, while AgebandLevels pairs each name with an
        /// order.
        /// </summary>
        public ICollection<string> AgeBands { get; set; }

        public ICollection<TargetTreeAgeBandLevel> AgebandLevels { get; set; }

        public ICollection<TargetTreeAttainmentLevel> AttainmentLevels { get; set; }

        public ICollection<TargetTreeCategory> Categories { get; set; }

        public ICollection<LearningObjectiveTarget> LearningObjectives { get; set; }
    }
}
