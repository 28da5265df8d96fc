/*
 * A food diary entry that carries a quantity enum and free text.
 */
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.WriteModels
{
    public class CreateDiaryFoodEntry : CreateDiaryEntryBase
    {
        public DiaryFoodQuantity FoodQuantity { get; set; }

        public string Description { get; set; }
    }
}
