/*
 * Attaches a yes/no question read model to the item whose id is the event id.
 */
using System;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.State;

namespace Capture.Mobile.State.Messages.Events
{
    public class YesNoQuestionAdded : Event
    {
        public readonly Question_YesNo Question;

        public YesNoQuestionAdded(Guid id, Question_YesNo question)
        {
            Id = id;
            Question = question;
        }
    }
}
