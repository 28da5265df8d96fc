/*
 * Reads a member's summary and that member's achievements for a target tree from the server API,
 * filling the route templates with the ids as strings. Only InvalidOperationException from the
 * HTTP call is caught, so other exceptions reach the caller.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Extensions;
using Capture.Mobile.Shared.Enums;
using WELVOTO.Mobile.Core.Sync;

namespace Capture.Mobile.Services
{
    public class MemberService : IMemberService
    {
        public async Task<MemberSummary> GetMemberSummary(Guid memberId)
        {
            var url = TypedAppConfig.Current.BaseApiUrl + "member/{0}";
            // Starts as an empty summary, so a caught InvalidOperationException returns a blank
            // object instead of null; a null reply from GetAsync still replaces it.
            var response = new MemberSummary();

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    response = await client.GetAsync<MemberSummary>(url, HttpMethod.Get, memberId.ToString());
                }
                catch (InvalidOperationException)
                {
                }

            }

            return response;
        }

        public async Task<List<AchievementSummary>> ListAchievements(Guid memberId, Guid targetTreeId)
        {
            var url = TypedAppConfig.Current.BaseApiUrl + "member/{0}/achievements/{1}";
            List<AchievementSummary> response = null;

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    response = await client.GetAsync<List<AchievementSummary>>(url, HttpMethod.Get, memberId.ToString(), targetTreeId.ToString());
                }
                catch (InvalidOperationException)
                {
                }

            }

            // Null, whether from a caught failure or from the reply, becomes an empty list, so
            // callers can enumerate the result without a check.
            return response ?? new List<AchievementSummary>();
        }
    }
}
