/*
 * Fields for showing an organisation: id, name, type, active and parent-portal flags, market, and
 * an optional logo id.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    using System;
    using Capture.Mobile.Shared.Enums;

    public class OrganisationDisplayDetails
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public OrganisationType Type { get; set; }
        public bool IsActive { get; set; }
        public bool IsParentPortal { get; set; }
        public Market Market { get; set; }
        public Guid? LogoId { get; set; }
    }
}
