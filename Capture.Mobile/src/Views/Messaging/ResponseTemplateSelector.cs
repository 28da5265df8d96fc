/*
 * Picks the response-entry layout for each question shown in a list, choosing among five templates
 * set through the properties below by the question's type.
 */
using Xamarin.Forms;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Views.Messaging
{
    public class ResponseTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FreeFormResponseTemplate { get; set; }
        public DataTemplate MultipleChoiceResponseTemplate { get; set; }
        public DataTemplate MultipleSelectResponseTemplate { get; set; }
        public DataTemplate YesOrNoResponseTemplate { get; set; }

        public DataTemplate NumericResponseTemplate { get; set; }
        /// <summary>
        /// Each item must implement IQuestion, since it is cast before its QuestionType is
        /// compared; a template property left unset makes this return null for that type.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (((IQuestion)item).QuestionType == QuestionType.Freeform)
                return FreeFormResponseTemplate;
            else if (((IQuestion)item).QuestionType == QuestionType.Numeric)
                return NumericResponseTemplate;
            else if (((IQuestion)item).QuestionType == QuestionType.MultipleChoice)
                return MultipleChoiceResponseTemplate;
            else if (((IQuestion)item).QuestionType == QuestionType.MultipleSelect)
                return MultipleSelectResponseTemplate;
            else if (((IQuestion)item).QuestionType == QuestionType.YesNo)
                return YesOrNoResponseTemplate;

            // Any other question type falls through to a new, empty DataTemplate instead of null.
            return new DataTemplate();
        }
    }
}
