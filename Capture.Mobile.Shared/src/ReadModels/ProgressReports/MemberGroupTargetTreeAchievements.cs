/*
 * Extends a class with the children whose achievements it holds.
 */
using System.Collections.Generic;

namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class MemberGroupTargetTreeAchievements : MemberGroup
    {
        public ICollection<MemberTargetTreeAchievements> Children { get; set; }
    }
}
