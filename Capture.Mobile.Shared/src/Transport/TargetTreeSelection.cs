/*
 * Two lists of named target trees, default and assigned. The constructor starts both empty, so
 * callers can add to them straight away.
 */
using System.Collections.Generic;

namespace Capture.Mobile.Shared.Transport
{
    public class TargetTreeSelection
    {
        public List<TargetName> DefaultTargetTrees { get; set; }
        public List<TargetName> AssignedTargetTrees { get; set; }
        public TargetTreeSelection()
        {
            this.DefaultTargetTrees = new List<TargetName>();
            this.AssignedTargetTrees = new List<TargetName>();
        }
    }
}
