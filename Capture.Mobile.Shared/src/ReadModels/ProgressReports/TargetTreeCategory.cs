/*
 * Names a curriculum category with its curriculum ids and age bands.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class TargetTreeCategory
    {
        public string Name { get; set; }

        public ICollection<Guid> CurriculumIds { get; set; }

        /// <summary>
        /// Categories nest recursively, so a tree of any depth can be built.
        /// </summary>
        public ICollection<TargetTreeCategory> Categories { get; set; }

        public ICollection<TargetTreeCategoryAgeBand> AgeBands { get; set; }
    }
}
