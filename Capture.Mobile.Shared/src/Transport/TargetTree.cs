/*
 * Named target tree with a root node and a list of attainment levels. The constructor starts the
 * level list empty, so it is only null if it is replaced.
 */
namespace Capture.Mobile.Shared.Transport
{
    using System;
    using System.Collections.Generic;

    public class TargetTree
    {
        public Guid TargetTreeId { get; set; }
        public string Name { get; set; }
        public TargetSummary RootTarget { get; set; }
        public List<AttainmentLevelTransport> AttainmentLevels { get; set; }
        public TargetTree()
        {
            this.AttainmentLevels = new List<AttainmentLevelTransport>();
        }
    }
}
