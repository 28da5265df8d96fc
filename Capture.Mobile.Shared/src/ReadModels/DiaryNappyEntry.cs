/*
 * Diary entry fixed to the Nappy type, adding only a DiaryNappyState value.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    using Capture.Mobile.Shared.Enums;
    using Capture.Mobile.Shared.ReadModels;

    public class DiaryNappyEntry : DiaryEntryBase
    {
        public override DiaryEntryType Type => DiaryEntryType.Nappy;
        public DiaryNappyState NappyState { get; set; }
    }
}
