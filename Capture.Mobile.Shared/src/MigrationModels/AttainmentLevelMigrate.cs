/*
 * Carries one attainment level of a target tree for migration, with its sort order and deletion
 * flag.
 */
using System;

namespace Capture.Mobile.Shared.MigrationModels
{
	public class AttainmentLevelMigrate
	{
		public Guid AttainmentLevelId { get; set; }
		public Guid TargetTreeId { get; set; }
		public string Name { get; set; }
		public short Order { get; set; }
		public bool IsDeleted { get; set; }
	}
}
