/*
 * Maps a message's question set to observable questions for the view and observable options back
 * to option models, and decides whether a user may see a message. GetObservableQuestions walks
 * QuestionList in order, uses each entry's type to pick the matching typed question list, finds
 * the question by id and copies its id, text and type, adding options for choice questions.
 * IsMessagesVisible grants access to the author, and for read-only messages to holders of the
 * Admin or Investigator role in the current settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Capture.Common.Models;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;

namespace Capture.Mobile.ViewModels.Extensions
{
    public static class MessageDetailExtensions
    {
        /// <summary>
        /// Reverse of GetObservableOptions: copies each option's id and text into a new list,
        /// keeping their order.
        /// </summary>
        public static List<QuestionOptionModel> GetOptionModels(this ObservableCollection<ObservableOption> options)
        {
            return options
                .Select(x => new QuestionOptionModel() { OptionId = x.OptionId, OptionText = x.OptionText })
                .ToList();
        }

        public static List<ObservableQuestion> GetObservableQuestions(this MessageDetail message)
        {
            // A null message or a message without a question set yields an empty list, not null.
            if (message?.Questionset == null)
                return new List<ObservableQuestion>();

            var list = new List<ObservableQuestion>();

            // Each entry pairs a question id with its type; a type with no case below is skipped,
            // and so is an id that its typed list does not contain.
            foreach (var questionKvp in message.Questionset.QuestionList)
                switch (questionKvp.Value)
                {
                    case QuestionType.Freeform:

                        var qFreeform = message.Questionset.FreeformQuestions.FirstOrDefault(x => x.QuestionId == questionKvp.Key);

                        if (qFreeform != null)
                        {
                            list.Add(new ObservableQuestion()
                            {
                                QuestionId = qFreeform.QuestionId,
                                QuestionText = qFreeform.QuestionText,
                                QuestionType = qFreeform.QuestionType,
                            });
                        }

                        break;

                    case QuestionType.YesNo:

                        var qYesNo = message.Questionset.YesNoQuestions.FirstOrDefault(x => x.QuestionId == questionKvp.Key);

                        if (qYesNo != null)
                        {
                            list.Add(new ObservableQuestion()
                            {
                                QuestionId = qYesNo.QuestionId,
                                QuestionText = qYesNo.QuestionText,
                                QuestionType = qYesNo.QuestionType,
                            });
                        }
                        break;

                    case QuestionType.MultipleChoice:

                        var qMultipleChoice = message.Questionset.MultipleChoiceQuestions.FirstOrDefault(x => x.QuestionId == questionKvp.Key);

                        if (qMultipleChoice != null)
                        {
                            // Options are rebuilt as new ObservableOption objects, so the view
                            // works on its own observable copies.
                            var observableQuestion = new ObservableQuestion()
                            {
                                QuestionId = qMultipleChoice.QuestionId,
                                QuestionText = qMultipleChoice.QuestionText,
                                QuestionType = qMultipleChoice.QuestionType,
                                Options = new System.Collections.ObjectModel.ObservableCollection<ObservableOption>(GetObservableOptions(qMultipleChoice.Options))
                            };

                            // Only the first multiple-choice response is used, and it is matched
                            // against the options of each multiple-choice question in the message;
                            // a response id found in none of this question's options leaves the
                            // selection null.
                            if (message.Responses_MultipleChoice != null && message.Responses_MultipleChoice.Any())
                            {
                                var selectedOption = message.Responses_MultipleChoice
                                    .FirstOrDefault();

                                if (selectedOption != null)
                                {
                                    observableQuestion.MultipleChoiceSelectedOption = observableQuestion.Options
                                        .FirstOrDefault(x => x.OptionId == selectedOption.ResponseId);
                                }
                            }

                            list.Add(observableQuestion);
                        }

                        break;

                    case QuestionType.MultipleSelect:

                        // Multiple-select questions get their options but no preselected
                        // responses.
                        var qMultipleSelect = message.Questionset.MultipleSelectQuestions.FirstOrDefault(x => x.QuestionId == questionKvp.Key);

                        if (qMultipleSelect != null)
                        {
                            list.Add(new ObservableQuestion()
                            {
                                QuestionId = qMultipleSelect.QuestionId,
                                QuestionText = qMultipleSelect.QuestionText,
                                QuestionType = qMultipleSelect.QuestionType,
                                Options = new System.Collections.ObjectModel.ObservableCollection<Capture.Common.Models.ObservableOption>(GetObservableOptions(qMultipleSelect.Options))
                            });
                        }

                        break;

                    case QuestionType.Numeric:
                        // Numeric, like freeform and yes/no, carries no options.
                        var qNumeric = message.Questionset.NumericQuestions.FirstOrDefault(x => x.QuestionId == questionKvp.Key);

                        if (qNumeric != null)
                        {
                            list.Add(new ObservableQuestion()
                            {
                                QuestionId = qNumeric.QuestionId,
                                QuestionText = qNumeric.QuestionText,
                                QuestionType = qNumeric.QuestionType,
                            });
                        }
                        break;
                }

            return list.ToList();
        }

        /// <summary>
        /// Builds new ObservableOption objects from the option models in the same order; a null
        /// list throws inside Select.
        /// </summary>
        private static List<ObservableOption> GetObservableOptions(List<QuestionOptionModel> options) => options.Select(x => new ObservableOption() { OptionId = x.OptionId, OptionText = x.OptionText }).ToList();

        public static bool IsMessagesVisible(this MessageDetail message, Guid userId)
        {
            // A null message or an empty user id denies visibility before any role check.
            if (message == null || userId == Guid.Empty)
                return false;

            // Authors see their own message whether or not it is read-only.
            if (message.AuthorUserId == userId)
                return true;

            // Roles are read from the shared CaptureSettings instance rather than derived from
            // userId; a message that is not read-only is visible only to its author.
            if (message.ReadOnly)
            {
                if (CaptureSettings.Instance.Roles.Contains(OrganisationRole.Admin) ||
                    CaptureSettings.Instance.Roles.Contains(OrganisationRole.Investigator)
                    )
                    return true;
            }

            return false;
        }
    }
}
