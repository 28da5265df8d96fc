/*
 * Shared shape of diary entries, which Newtonsoft.Json builds through DiaryEntryJsonConverter
 * because an interface cannot be instantiated; OrganisationMemberId and Type are read-only.
 */
using System;
using Newtonsoft.Json;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
    [JsonConverter(typeof(DiaryEntryJsonConverter))]
	public interface IDiaryEntry
	{
		Guid Id { get; set; }
		Guid OrganisationMemberId { get; }
		DiaryEntryType Type { get; }
		Guid CreatedByUserId { get; set; }
		DateTime DateCreated { get; set; }
		DateTime DateRecorded { get; set; }
		bool IsDeleted { get; set; }
	}
}
