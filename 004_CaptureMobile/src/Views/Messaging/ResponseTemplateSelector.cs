using Xamarin.Forms;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Views.Messaging
{
    public class ResponseTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// These are set from the view. One that is never set comes back null for its question
        /// type.
        /// </summary>
        public DataTemplate FreeFormResponseTemplate { get; set; }
        public DataTemplate MultipleChoiceResponseTemplate { get; set; }
        public DataTemplate MultipleSelectResponseTemplate { get; set; }
        public DataTemplate YesOrNoResponseTemplate { get; set; }

        public DataTemplate NumericResponseTemplate { get; set; }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The item is cast to IQuestion with no type check, so an item that isn't an IQuestion
            // throws InvalidCastException.
            if (((IQuestion)item).QuestionType == QuestionType.FreeFormResponse)
                return FreeFormResponseTemplate;
            else if (((IQuestion)item).QuestionType == QuestionType.NumericResponse)
                return NumericResponseTemplate;
            else if (((IQuestion)item).QuestionType == QuestionType.MultipleChoiceResponse)
                return MultipleChoiceResponseTemplate;
            else if (((IQuestion)item).QuestionType == QuestionType.MultiSelectionResponse)
                return MultipleSelectResponseTemplate;
            else if (((IQuestion)item).QuestionType == QuestionType.YesNoResponse)
                return YesOrNoResponseTemplate;

            // Any other question type gets a new empty template rather than null, so the list
            // still gets a template for every item.
            return new DataTemplate();
        }
    }
}
