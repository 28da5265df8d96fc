/*
 * Holds a new qualification's id, award date and title.
 */
using System;

namespace Capture.Mobile.Shared.WriteModels
{
    public class CreateEmployeeQualification
    {
        public Guid QualificationId { get; set; }

        public DateTime DateAwarded { get; set; }

        public string Title { get; set; }
    }
}
