/*
 * Attainment level: an id field, a name, a sort order and a deleted flag.
 */
namespace Capture.Mobile.Shared.Transport
{
    using System;

    public class AttainmentLevelTransport
    {
        public Guid AttainmentLevelId;

        public string Name { get; set; }
        public short Order { get; set; }
        public bool IsDeleted { get; set; }
    }
}
