using System;
using System.Collections.Generic;

namespace Capture.Common.Models
{
    /// <summary>
    /// One option of a multiple-choice question with the users (and the members they answered for)
    /// who picked it.
    /// </summary>
    public class MultipleChoiceResponseSummary
    {
        public Guid OptionId { get; set; }
        public string OptionText { get; set; }
        public List<KeyValuePair<Guid, List<Guid>>> Users { get; set; }
    }

    /// <summary>
    /// One option of a multiple-select question with the users (and their members) whose answer
    /// holds it.
    /// </summary>
    public class MultipleSelectResponseSummary
    {
        public Guid OptionId { get; set; }
        public string OptionText { get; set; }
        public List<KeyValuePair<Guid, List<Guid>>> Users { get; set; }
    }

    public class NumericResponseSummary
    {
        public int ResponseValue { get; set; }
    }

    /// <summary>
    /// Yes and no counts of a yes/no question, with the users (and their members) on each side.
    /// </summary>
    public class YesOrNoResponse
    {
        public int YesCount { get; set; }
        public int NoCount { get; set; }
        public List<KeyValuePair<Guid, List<Guid>>> MembersYesList { get; set; }
        public List<KeyValuePair<Guid, List<Guid>>> MembersNoList { get; set; }
    }
}
