/*
 * Carries one target for migration; its nullable parent and tree ids let targets form a hierarchy
 * within a tree.
 */
using System;

namespace Capture.Mobile.Shared.MigrationModels
{
    public class TargetMigrate
    {
        public Guid OrganisationId { get; set; }
        public Guid TargetId { get; set; }
        public Guid? ParentTargetId { get; set; }
        public Guid? TargetTreeId { get; set; }
        public string Name { get; set; }
        public short Order { get; set; }
        public bool IsDeleted { get; set; }
    }
}
