/*
 * Pairs a curriculum tree with one child's achievements and a view-by-attainment-level flag.
 */
namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class MemberProgressReport
    {
        public TargetTree Curriculum { get; set; }

        public MemberTargetTreeAchievements Child { get; set; }

        public bool ViewByAttainmentLevel { get; set; }
    }
}
