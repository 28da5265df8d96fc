/*
 * Reads a member summary from local storage keyed by the id's string form; on a miss it fetches
 * one from the member service and caches it.
 */
using Capture.Mobile.Services;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Sync;
using System;
using System.Threading.Tasks;

namespace Capture.Mobile
{
    public static class MemberUtils
    {
        public static async Task<MemberSummary> GetMemberSummary(Guid memberId)
        {
            var memberSummary = await LocalStorage.GetSingle<MemberSummary>(memberId.ToString());

            if (memberSummary == null)
            {
                memberSummary = await ((IMemberService)new MemberService()).GetMemberSummary(memberId);

                // Deleted members are returned but not cached, so each later call fetches them
                // again.
                if (!memberSummary.IsDeleted)
                {
                    await LocalStorage.SaveAsync(memberId.ToString(), memberSummary);
                }
            }

            return memberSummary;
        }
    }
}
