/*
 * Names a target tree by identifier and records whether it is selected.
 */
using System;

namespace Capture.Mobile.ViewModels
{
    public class TargetTreeSelection
    {
        public string Name { get; set; }
        public Guid TargetTreeId { get; set; }
        public bool Selected { get; set; }
    }
}
