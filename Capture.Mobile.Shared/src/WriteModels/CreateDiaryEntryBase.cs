/*
 * The shared base for diary create models: an entry id and the time the entry was recorded.
 */
using System;

namespace Capture.Mobile.Shared.WriteModels
{
    public abstract class CreateDiaryEntryBase
    {
        public Guid EntryId { get; set; }

        public DateTime DateRecorded { get; set; }
    }
}
