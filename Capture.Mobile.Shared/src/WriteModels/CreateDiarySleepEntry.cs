/*
 * A sleep entry. Its duration is unsigned, so it cannot be negative, but zero is possible.
 */
namespace Capture.Mobile.Shared.WriteModels
{
    public class CreateDiarySleepEntry : CreateDiaryEntryBase
    {
        public uint DurationMinutes { get; set; }
    }
}
