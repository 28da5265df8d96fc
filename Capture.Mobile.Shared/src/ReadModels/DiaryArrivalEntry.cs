/*
 * Diary entry fixed to the Arrival type; ArrivalTime simply returns the inherited DateRecorded.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    using System;
    using Capture.Mobile.Shared.Enums;

    public class DiaryArrivalEntry : DiaryEntryBase
    {
        public override DiaryEntryType Type => DiaryEntryType.Arrival;
        public DateTime ArrivalTime => this.DateRecorded;
    }
}
