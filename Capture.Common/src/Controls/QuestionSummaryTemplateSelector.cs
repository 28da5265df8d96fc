/*
 * Chooses the row template for a question by reading the item's QuestionType and returning the
 * template property that matches it. The five template properties are meant to be set, usually
 * from XAML, before the selector is used. A template property that was never set comes back as
 * null.
 */
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Xamarin.Forms;

namespace Capture.Common.Controls
{
    public class QuestionSummaryTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FreeformTemplate { get; set; }
        public DataTemplate NumericTemplate { get; set; }
        public DataTemplate MultipleChoiceTemplate { get; set; }
        public DataTemplate MultipleSelectTemplate { get; set; }
        public DataTemplate YesNoTemplate { get; set; }

        /// <summary>
        /// The item must implement IQuestion, because it is cast on every check. The checks run in
        /// order and stop at the first type that matches.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (((IQuestion) item).QuestionType == QuestionType.Freeform)
            {
                return FreeformTemplate;
            }
            else if (((IQuestion) item).QuestionType == QuestionType.Numeric)
            {
                return NumericTemplate;
            }
            else if (((IQuestion) item).QuestionType == QuestionType.MultipleChoice)
            {
                return MultipleChoiceTemplate;
            }
            else if (((IQuestion) item).QuestionType == QuestionType.MultipleSelect)
            {
                return MultipleSelectTemplate;
            }
            else if (((IQuestion) item).QuestionType == QuestionType.YesNo)
            {
                return YesNoTemplate;
            }
            // A question type outside the five handled ones falls through to here and gets a new
            // empty template, not null.
            return new DataTemplate();
        }
    }
}
