/*
 * Identifies a child in progress reports by id, names, birth date and age in months.
 */
using System;

namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class Member
    {
        public Guid ChildId { get; set; }
        public string ForeName { get; set; }
        public string SurName { get; set; }
        public DateTime DateOfBirth { get; set; }
        public int AgeInMonths { get; set; }
    }
}
