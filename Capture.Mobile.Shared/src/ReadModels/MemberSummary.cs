/*
 * Holds a member's names, avatar, dates, group and key-people links and free-text fields as read
 * by the app.
 */
using System;
using System.Collections.Generic;
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Models.Transport;

namespace Capture.Mobile.Shared.ReadModels
{
    public class MemberSummary : IStatefulItem
    {
        public Guid Id { get; set; }
        public string ForeName { get; set; }
        public string SurName { get; set; }
        /// <summary>
        /// Joins ForeName and SurName with a space; a null part counts as empty, e.g. "Sam" and
        /// null give "Sam ".
        /// </summary>
        public string FullName => ForeName + " " + SurName;
        public Gender Gender { get; set; }
        public Avatar Avatar { get; set; }
        public bool IsEnabled { get; set; }
        public DateTime DateCreated { get; set; }
        /// <summary>
        /// Only DateCreated is required; birth, joining and leaving dates may be null.
        /// </summary>
        public DateTime? DateOfBirth { get; set; }
        public DateTime? DateJoined { get; set; }
        public DateTime? DateLeft { get; set; }
        public List<Guid> GroupIds { get; set; }
        public List<Guid> KeyPeopleIds { get; set; }
        public string Reference { get; set; }
        public string SpecialRequirements { get; set; }
        public string OtherInformation { get; set; }
        public bool IsDeleted { get; set; }
        public string Code { get; set; }

        /// <summary>
        /// Starts both id lists empty; Avatar stays null until set.
        /// </summary>
        public MemberSummary()
        {
            GroupIds = new List<Guid>();
            KeyPeopleIds = new List<Guid>();
        }
    }
}
