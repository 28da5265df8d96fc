/*
 * A nappy diary entry whose only extra field is a state enum.
 */
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.WriteModels
{
    public class CreateDiaryNappyEntry : CreateDiaryEntryBase
    {
        public DiaryNappyState NappyState { get; set; }
    }
}
