/*
 * Records one observation against a category and learning objective, with attainment order,
 * observation type and age in months kept as plain ints.
 */
using System;

namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class Achievement
    {
        public Guid ObservationId { get; set; }
        public string ObservationTitle { get; set; }
        public DateTime ObservationDate { get; set; }
        public Guid CategoryId { get; set; }
        public Guid LearningObjectiveId { get; set; }
        public int AttainmentLevelOrder { get; set; }
        public int ObservationType { get; set; }
        public int AgeInMonths { get; set; }
    }
}
