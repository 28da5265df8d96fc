/*
 * Extends a child with a curriculum id and that child's achievements.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class MemberTargetTreeAchievements : Member
    {
        public Guid CurriculumId { get; set; }
        public ICollection<Achievement> Achievements { get; set; }
    }
}
