/*
 * Declares avatar and summary reads for a user, and a terms-version acceptance update returning a
 * string.
 */
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public interface IUserService
    {
		Task<ArtifactSummary> GetUserAvatar(Guid userId);
		Task<UserSummary> GetUserSummary(Guid userId);
		Task<string> UpdateAcceptedTermsAndConditionsVersion(string versionNo);
    }
}
