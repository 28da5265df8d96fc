/*
 * Node of a target tree: id, optional parent id, name, sort order, and child nodes of the same
 * type.
 */
namespace Capture.Mobile.Shared.Transport
{
    using System;
    using System.Collections.Generic;

    public class TargetSummary
    {
        public Guid TargetId { get; set; }
        public Guid? ParentId { get; set; }
        public string Name { get; set; }
        public short Order { get; set; }
        public List<TargetSummary> Children { get; set; }

    }
}
