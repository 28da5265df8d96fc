/*
 * Shared fields for every diary entry kind: ids, creation and recorded times, and a deleted flag.
 * Each subclass returns a fixed Type, which the JSON converter reads to choose the subclass.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    using System;
    using Capture.Mobile.Shared.Enums;
    using WELVOTO.Mobile.Models.Transport;
    public abstract class DiaryEntryBase : IDiaryEntry, IStatefulItem
    {
        public Guid Id { get; set; }
        public Guid OrganisationMemberId { get; set; }
        public Guid CreatedByUserId { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateRecorded { get; set; }
        public bool IsDeleted { get; set; }
        public abstract DiaryEntryType Type { get; }
    }
}
