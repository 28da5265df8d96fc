/*
 * Attaches a freeform question read model to the item whose id is the event id, with no checks on
 * it.
 */
using System;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
    public class FreeformQuestionAdded : Event
    {
        public readonly Question_Freeform Question;

        public FreeformQuestionAdded(Guid id, Question_Freeform question)
        {
            Id = id;
            Question = question;
        }
    }
}
