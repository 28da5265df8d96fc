/*
 * Names one age band level and its integer sort order.
 */
namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class TargetTreeAgeBandLevel
    {
        public string Name { get; set; }

        public int Order { get; set; }
    }
}
