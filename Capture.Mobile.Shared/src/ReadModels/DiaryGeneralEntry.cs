/*
 * Diary entry of the General type, which the JSON converter also uses for unknown types. Adds a
 * description and an attachment list that starts empty.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    using System.Collections.Generic;
    using Capture.Mobile.Shared.Enums;
    public class DiaryGeneralEntry : DiaryEntryBase
    {
        public override DiaryEntryType Type => DiaryEntryType.General;

        public string Description { get; set; }
        public List<ArtifactSummary> Attachments { get; set; } = new List<ArtifactSummary>();
    }
}
