/*
 * Diary entry fixed to the Departure type; DepartureTime simply reads the inherited DateRecorded
 * value.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    using System;
    using Capture.Mobile.Shared.Enums;

    public class DiaryDepartureEntry : DiaryEntryBase
    {
        public override DiaryEntryType Type => DiaryEntryType.Departure;
        public DateTime DepartureTime => this.DateRecorded;
    }
}
