/*
 * Tree node for moving targets around, with nullable target, parent and tree ids, a name, a sort
 * order and a recursive child list.
 */
using System;
using System.Collections.Generic;

namespace Capture.Mobile.Shared.Transport
{
    public class TargetTransportSummary
    {
        public string Name { get; set; }
        public Guid? ParentId { get; set; }
        public Guid? TargetId { get; set; }
        public Guid? TargetTreeId { get; set; }
        public List<TargetTransportSummary> Children { get; set; }
        public short Order { get; set; }
    }
}
