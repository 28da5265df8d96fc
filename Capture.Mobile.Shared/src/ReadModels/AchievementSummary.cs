/*
 * Summarises one achievement for display: the target's id, category, heading, summary, subcategory
 * and tag, together with the attainment level reached; the constructor sets nothing.
 */
using System;
using WELVOTO.Mobile.Models.Transport;
using Capture.Mobile.Shared.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
	public class AchievementSummary : IStatefulItem
	{
		public AchievementSummary ()
		{
		}
		public Guid Id { get; set; }
		public Guid TargetId { get; set; }
		public Guid TargetCategoryId { get; set; }
		public string TargetHeading { get; set; }
		public string TargetSummary { get; set; }
		public string TargetSubcategory { get; set; }
		public string TargetTag { get; set; }
		public AttainmentLevelTransport Level { get; set; }
	}
}
