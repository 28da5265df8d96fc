/*
 * Data for one comment: its id, the author's id, display name and avatar, the body text, and
 * created and updated times. Marked IStatefulItem.
 */
namespace Capture.Mobile.Shared.ReadModels
{
    using System;
    using WELVOTO.Mobile.Models.Transport;
    public class Comment : IStatefulItem
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public string UserDisplayName { get; set; }
        public string Body { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateUpdated { get; set; }
        public Avatar CreatedByUserAvatar { get; set; }
    }
}
