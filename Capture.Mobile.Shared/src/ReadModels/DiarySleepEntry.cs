/*
 * Diary entry whose Type is always Sleep, carrying a sleep length in whole minutes.
 */
using System;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Shared.ReadModels
{
	public class DiarySleepEntry : DiaryEntryBase
	{
		public override DiaryEntryType Type => DiaryEntryType.Sleep;

		public uint DurationMinutes { get; set; }
	}
}
