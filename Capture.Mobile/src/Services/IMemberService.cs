/*
 * Declares member lookups by Guid: a member summary, and that member's achievements under a given
 * target tree.
 */
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public interface IMemberService
    {
        Task<MemberSummary> GetMemberSummary(Guid memberId);
        Task<List<AchievementSummary>> ListAchievements(Guid memberId, Guid targetTreeId);
    }
}
