/*
 * Plain data holder for a user's name and avatar; later edits raise no change notifications.
 */
using System;
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels
{
    public class UserSummary
    {
        public Guid UserId { get; set; }
        public ImageSource Avatar { get; set; }
        public string Forename { get; set; }
        public string Surname { get; set; }
        public string DisplayName { get; set; }
    }
}
