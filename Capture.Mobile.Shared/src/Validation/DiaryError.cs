/*
 * Holds diary error codes as const strings. The outer class has one "Diary." key. The nested Entry
 * class holds the keys for single entries, and their values carry a two-level "Diary.Entry."
 * prefix so they cannot clash with the outer keys.
 */
namespace Capture.Mobile.Shared.Validation
{
    public class DiaryError
    {
        #region Diary model validation
        public const string MemberIdNotValid = "Diary.MemberIdNotValid";
        #endregion

        /// <summary>
        /// The nesting is only for naming, as in DiaryError.Entry.NotCreated, and adds no
        /// behaviour.
        /// </summary>
        public class Entry
        {
            #region DiaryEntry Model Validation
            public const string NotCreated = "Diary.Entry.NotCreated";
            public const string AlreadyCreated = "Diary.Entry.AlreadyCreated";
            public const string EntryIdNotValid = "Diary.Entry.EntryIdNotValid";
            public const string DateNotValid = "Diary.Entry.DateNotValid";
            public const string DescriptionRequired = "Diary.Entry.DescriptionRequired";
            /// <summary>
            /// These three names match the FoodQuantity, NappyState and DurationMinutes properties
            /// on the diary create models.
            /// </summary>
            public const string FoodQuantityNotValid = "Diary.Entry.FoodQuantityNotValid";
            public const string NappyStateNotValid = "Diary.Entry.NappyStateNotValid";
            public const string SleepDurationNotValid = "Diary.Entry.SleepDurationNotValid";
            
            public const string StartDateNotValid = "Diary.Entry.StartDateNotValid";
            public const string EndDateNotValid = "Diary.Entry.EndDateNotValid";
            /// <summary>
            /// Kept apart from the start and end date keys so a bad range can be reported even when
            /// both dates are valid on their own.
            /// </summary>
            public const string DateRangeNotValid = "Diary.Entry.DateRangeNotValid";
            #endregion
        }
    }
}
