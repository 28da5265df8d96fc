/*
 * A general diary entry whose only extra field is a description.
 */
namespace Capture.Mobile.Shared.WriteModels
{
    public class CreateDiaryGeneralEntry : CreateDiaryEntryBase
    {
        public string Description { get; set; }
    }
}
