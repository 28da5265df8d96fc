/*
 * Diary entry fixed to the Food type, adding a quantity value and a free-text description.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    using Capture.Mobile.Shared.Enums;
    using Capture.Mobile.Shared.ReadModels;

    public class DiaryFoodEntry : DiaryEntryBase
    {
        public override DiaryEntryType Type => DiaryEntryType.Food;

        public DiaryFoodQuantity FoodQuantity { get; set; }

        public string Description { get; set; }
    }
}
