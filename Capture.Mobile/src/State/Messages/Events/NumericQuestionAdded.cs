/*
 * Attaches a numeric question read model to the item whose id is the event id, with no checks on
 * it.
 */
using System;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
    public class NumericQuestionAdded : Event
    {
        public readonly Question_Numeric Question;

        public NumericQuestionAdded(Guid id, Question_Numeric question)
        {
            Id = id;
            Question = question;
        }
    }
}
