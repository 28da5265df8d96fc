/*
 * Holds the display values for one diary row. It has plain settable properties and no logic, and
 * DiaryModel fills them when it maps a diary entry.
 */
using System;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.ViewModels;
using Xamarin.Forms;

namespace Capture.Mobile.Views.DailyDiary
{
    public class DiaryEntryEntity
    {
        #region Public Properties

        public Guid Id { get; set; }

        public DiaryEntryType EntryType { get; set; }

        public ImageSource EntryTypeIcon { get; set; }

        public string EntryTypeName { get; set; }

        /// <summary>
        /// Null for arrivals and departures, whose time is put into EntryTypeName instead.
        /// </summary>
        public string EntryTime { get; set; }

        public string State { get; set; }

        public string Description { get; set; }

        public Artifact Attachment { get; set; }

        public bool IsEditable { get; set; }

        public bool IsAttachmentVisible { get; set; }

        #endregion
    }
}
