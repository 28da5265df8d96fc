using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.State;
using Capture.Mobile.Services;
using Capture.Mobile.Shared.ReadModels;

namespace Capture.Mobile
{
    public class AvatarInitials
    {
        public Avatar Avatar { get; set; }
        public string Initials { get; set; }
    }

    /// <summary>
    /// Resolves a user's avatar, or the user's initials when no avatar is found.
    /// </summary>
    public class UserAvatarInitial
    {
        readonly UserService _userService;

        public UserAvatarInitial()
        {
            _userService = new UserService();
        }

        /// <summary>
        /// Initials are filled only when there is no avatar, and both stay null when no summary is
        /// found either.
        /// </summary>
        public async Task<AvatarInitials> GetUserAvatarInitialsFromUserId(Guid userId)
        {
            var userAvatarInitial = new AvatarInitials();

            // Get User
            var user = await _userService.GetUserAvatar(userId);

            // Set Avatar
            userAvatarInitial.Avatar = GetAvatar(user);

            // If No Avatar Set Get Initials
            if (userAvatarInitial.Avatar == null)
            {
                UserSummary summary = null;

                // Cached summaries in app state are searched first, so the service is called only
                // on a miss or when there is no cache.
                if ((App.State.UserSummaries != null))
                {
                    summary = App.State.UserSummaries.FirstOrDefault(x => x.Id == userId);
                }

                if (summary == null)
                    summary = await _userService.GetUserSummary(userId);

                if (summary != null)
                    userAvatarInitial.Initials = Capture.Common.Common.Utils.GetInitials(summary.Forename, summary.Surname);
            }

            return userAvatarInitial;
        }

        /// <summary>
        /// Null input gives null, which makes the caller fall back to initials.
        /// </summary>
        Avatar GetAvatar(ArtifactSummary artifactsummary)
        {
            Avatar avatar = null;

            if (artifactsummary != null)
            {
                var rImages = new List<ReducedImageSummary>();

                if (artifactsummary.ReducedImages != null)
                {
                    foreach (var image in artifactsummary.ReducedImages)
                    {
                        rImages.Add(new ReducedImageSummary() { FileSize = image.FileSize, ImageType = image.ImageType, Url = image.Url });
                    }
                }

                // ArtifactId and AvatarId both take the artifact Id, and missing reduced images
                // give an empty list.
                avatar = new Avatar() { ArtifactId = artifactsummary.Id, AvatarId = artifactsummary.Id, AvatarType = AvatarType.Custom, ReducedImages = rImages };
            }

            return avatar;
        }
    }
}
