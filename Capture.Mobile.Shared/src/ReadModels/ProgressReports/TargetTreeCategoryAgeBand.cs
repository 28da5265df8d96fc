/*
 * Describes one age band within a category and the curriculum ids it covers.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class TargetTreeCategoryAgeBand
    {
        public ICollection<Guid> CurriculumIds { get; set; }

        public string Description { get; set; }
    }
}
