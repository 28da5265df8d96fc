/*
 * Read model of a report: type, name, notes, dates, view and enable flags, owning organisation and
 * optional member, filters, likes, comments and a progress report kept as a JSON string.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
	public class ReportDetail : IStatefulItem
	{
		public ReportDetail()
		{
			// Collections start empty so a new report needs no null checks, though the setters
			// still accept null.
			ReportFilters = new Dictionary<ReportFilterType, object>();
			UserLikes = new List<Guid>();
			Comments = new List<Comment>();
		}

		public Guid Id { get; set; }

		public ReportType ReportType { get; set; }

		public string Name { get; set; }

		public string Notes { get; set; }

		public DateTime DateCreated { get; set; }

		public DateTime DateUpdated { get; set; }

		public bool IsViewed { get; set; }

		public bool IsEnable { get; set; }

		/// <summary>
		/// Can the (organisation) user (proxy) see content by default, set this to true
		/// </summary>
		public bool ShareWithParent { get; set; }

		public Guid OrganisationId { get; set; }

		public Guid? OrganisationMemberId { get; set; }

		public Guid UserId { get; set; }

		/// <summary>
		/// Values are typed object, so each reader must cast according to its filter type.
		/// </summary>
		public Dictionary<ReportFilterType, object> ReportFilters { get; set; }

		public List<Guid> UserLikes { get; set; }

		public string OrganisationMemberProgressReportJson { get; set; }

		public List<Comment> Comments { get; set; }
	}
}
