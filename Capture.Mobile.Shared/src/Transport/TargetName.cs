/*
 * Pairs a target id with its display name.
 */
namespace Capture.Mobile.Shared.Transport
{
    using System;

    public class TargetName
    {
        public Guid TargetId { get; set; }
        public string Name { get; set; }
    }
}
