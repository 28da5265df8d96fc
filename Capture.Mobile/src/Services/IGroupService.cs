/*
 * Declares group lookups: listing groups, with a force flag passed to the implementation, and
 * listing the members or employees of one group by its Guid.
 */
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public interface IGroupService
    {
        Task<List<GroupSummary>> GetGroups(bool force);
        Task<List<MemberSummary>> GetMembersForGroup(Guid groupId);
        Task<List<EmployeeSummary>> GetEmployeesForGroup(Guid groupId);
    }
}
