/*
 * Turns a Comment read model into a CommentViewModel for display, and decides who to show as the
 * author. It checks the cached user summaries in App.State and fetches one from UserService when
 * none is cached. It also looks up an employee record. The employee record wins over the user
 * summary, and the user summary wins over the name stored on the comment. Avatar and initials come
 * from the employee when possible, and otherwise from a separate lookup.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Views;
using WELVOTO.Mobile.Core.Extensions;
using Xamarin.Forms;

namespace Capture.Mobile.ViewModels.Extensions
{
    public static class CommentExtensions
    {
        /// <summary>
        /// Any failure, including in the service calls, is caught, and the method returns null
        /// instead of throwing, so a null result means the conversion failed.
        /// </summary>
        public static async Task<CommentViewModel> ToCommentViewModel(this Comment comment, Guid currentUserId, Guid postCreatorId)
        {
            try
            {
                // The commenter can edit their own comment, and the post creator can edit every
                // comment on the post.
                bool isEditable = comment.UserId == currentUserId || currentUserId == postCreatorId;
                Capture.Mobile.Shared.ReadModels.UserSummary user = App.State?.UserSummaries?.FirstOrDefault(x => x.Id == comment.UserId);

                if (user == null)
                {
                    //We don't have anyone's user details as nobody has commented so try to grab it and save it
                    user = await new UserService().GetUserSummary(comment.UserId);
                }

                Capture.Mobile.Shared.ReadModels.UserSummary userOld = user;
                // Matched by UserId, not by employee id; if App.State or its employee list is
                // missing, this stays null.
                EmployeeSummary employee = App.State?.Employees?.GetItem(x => x.UserId == comment.UserId);

                CommentViewModel commentViewModel = new CommentViewModel
                {
                    Body = comment.Body,
                    DateCreated = comment.DateCreated,
                    DateUpdated = comment.DateUpdated,
                    Id = comment.Id,
                    UserId = comment.UserId,
                    IsEditable = isEditable,
                    AvatarBackground = ((Color)new Capture.Common.Styles()["Primary"]).GetHexString()
                };

                if (employee != null)
                {
                    if (!employee.IsDeleted)
                    {
                        // Avatar and initials are built from the employee's avatar plus the
                        // display name stored on the comment, while the name shown is the
                        // employee's current DisplayName.
                        Capture.Common.Common.Utils.GetInitialsAvatarDisplayNameToProfile(employee.Avatar, comment.UserDisplayName, out var avatarName, out var initial);
                        commentViewModel.ProfileAvatar = avatarName;
                        commentViewModel.Initials = initial;
                        commentViewModel.UserDisplayName = employee.DisplayName;

                        if (employee.AvatarBackgroundColor != null)
                        {
                            commentViewModel.AvatarBackground = employee.AvatarBackgroundColor;
                        }
                    }
                    else
                    {
                        commentViewModel.UserDisplayName = "An Employee";
                    }
                }
                else if (userOld != null)
                {
                    if (userOld.IsDeleted)
                    {
                        // A deleted user with neither an EmployeeId nor a ProxyId keeps a null
                        // display name.
                        if (userOld.EmployeeId != null)
                        {
                            commentViewModel.UserDisplayName = "An Employee";
                        }
                        else if (userOld.ProxyId != null)
                        {
                            commentViewModel.UserDisplayName = "A Parent";
                        }
                    }
                    else
                    {
                        commentViewModel.UserDisplayName = $"{userOld.Forename} {userOld.Surname}";
                    }
                }
                else
                {
                    commentViewModel.UserDisplayName = comment.UserDisplayName;
                }

                // This is reached whenever no non-deleted employee matched, because only that
                // branch sets the avatar or initials.
                if (commentViewModel.ProfileAvatar == null && commentViewModel.Initials == null)
                {
                    //Should never get here really, safety incase no initials
                    var avatarInitials =
                        await new UserAvatarInitial().GetUserAvatarInitialsFromUserId(comment.UserId);
                    commentViewModel.ProfileAvatar = avatarInitials.Avatar;
                    commentViewModel.Initials = avatarInitials.Initials;
                }
                return commentViewModel;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
