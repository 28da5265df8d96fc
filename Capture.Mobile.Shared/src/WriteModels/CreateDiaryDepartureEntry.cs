/*
 * A departure diary entry that adds nothing to the base fields.
 */
namespace Capture.Mobile.Shared.WriteModels
{
    public class CreateDiaryDepartureEntry : CreateDiaryEntryBase
    {
    }
}
