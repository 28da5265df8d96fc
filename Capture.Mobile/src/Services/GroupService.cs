/*
 * Supplies groups, and the members and employees of a group, reading local storage first and
 * calling the API when it has nothing. Groups are stored one object per Id. Members and employees
 * are each kept in one dictionary from group Id to list, saved whole under a single key. Request
 * failures are caught inside each method.
 */
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Sync;
using WELVOTO.Mobile.Core.Utils;
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public class GroupService : IGroupService
    {
        public async Task<List<GroupSummary>> GetGroups(bool force = false)
        {

            var response = await LocalStorage.GetObjects<GroupSummary>();

            using (var client = new DefaultHttpClient())
            {
                // An empty cache forces a fetch even when force is false.
                if (response.Count == 0)
                {
                    force = true;
                }
                if (force)
                {
                    try
                    {
                        string endpoint = TypedAppConfig.Current.BaseApiUrl + "organisation/groups";
                        // If this request throws, response keeps the cached list, which is then
                        // filtered and returned.
                        response = await client.GetAsync<List<GroupSummary>>(endpoint, HttpMethod.Get);

                        if (response != null && response.Count > 0)
                        {
                            // Every non-null group is saved under its Id, inactive ones included;
                            // IsActive filtering happens only on return. For example, 3 fetched
                            // with 1 inactive gives 3 saved and 2 returned.
                            await LinqUtils.ForEach(response, async gs =>
                            {
                                if (gs != null)
                                {
                                    await LocalStorage.SaveAsync(gs.Id.ToString(), gs);
                                }
                            });
                        }
                    }
                    catch (Exception ex)
                    {

                    }
                }
            }

            // A null fetch result yields an empty list rather than null.
            if (response != null)
            {
                return response.Where(g => g.IsActive).ToList();
            }

            return new List<GroupSummary>();
            
        }

        public async Task<List<MemberSummary>> GetMembersForGroup(Guid groupId)
        {
            var lookup = await LocalStorage.GetSingleValueByKeyAsync<Dictionary<Guid, List<MemberSummary>>>("MembersByGroup");
            List<MemberSummary> response = null;

            // A cached entry is returned with no request, so a stored group's members are never
            // refreshed here.
            if (lookup != null && lookup.Keys.Contains(groupId))
            {
                response = lookup[groupId];
                return response;
            }

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    string endpoint = TypedAppConfig.Current.BaseApiUrl + "groups/{0}/members";
                    response = await client.GetAsync<List<MemberSummary>>(endpoint, HttpMethod.Get, groupId.ToString());
                    // Only non-empty results are stored, so a group with no members is requested
                    // again on every call.
                    if (response != null && response.Any())
                    {
                        if (lookup == null)
                            lookup = new Dictionary<Guid, List<MemberSummary>>();

                        lookup[groupId] = response;
                        // The whole dictionary is written back under one key, rewriting every
                        // group's entry along with the new one.
                        await LocalStorage.SaveByKeyAsync("MembersByGroup", lookup);
                    }

                }
                catch (Exception ex)
                {

                }

            }

            // Null if the request threw, otherwise whatever the server returned.
            return response;
        }

        public async Task<List<EmployeeSummary>> GetEmployeesForGroup(Guid groupId)
        {
            // Same cache-first pattern as GetMembersForGroup, using the EmployeesByGroup key.
            var lookup = await LocalStorage.GetSingleValueByKeyAsync<Dictionary<Guid, List<EmployeeSummary>>>("EmployeesByGroup");
            List<EmployeeSummary> response = null;

            if (lookup != null && lookup.Keys.Contains(groupId))
            {
                response = lookup[groupId];
                return response;
            }

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    string endpoint = TypedAppConfig.Current.BaseApiUrl + "groups/{0}/employees";
                    response = await client.GetAsync<List<EmployeeSummary>>(endpoint, HttpMethod.Get, groupId.ToString());
                    if (response != null && response.Any())
                    {
                        if (lookup == null)
                            lookup = new Dictionary<Guid, List<EmployeeSummary>>();

                        lookup[groupId] = response;
                        await LocalStorage.SaveByKeyAsync("EmployeesByGroup", lookup);
                    }
                    
                }
                catch (Exception ex)
                {

                }

            }

            return response;
        }

    }
}
