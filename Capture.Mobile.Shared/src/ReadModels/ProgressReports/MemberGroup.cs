/*
 * Identifies a class by id and name in progress reports.
 */
using System;

namespace Capture.Mobile.Shared.ReadModels.ProgressReports
{
    public class MemberGroup
    {
        public Guid ClassId { get; set; }
        public string ClassName { get; set; }
    }
}
