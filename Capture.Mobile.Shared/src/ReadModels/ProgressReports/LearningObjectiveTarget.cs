/*
 * Names a learning objective, optionally tied to an age band curriculum and a category.
 */
using System;

namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class LearningObjectiveTarget
    {
        public Guid? AgeBandCurriculumId { get; set; }
        public Guid? CategoryId { get; set; }
        public Guid LearningObjectiveId { get; set; }
        public string Name { get; set; }
    }
}
