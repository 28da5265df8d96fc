/*
 * Decides whether an employee may see a post by walking an ordered chain of rules, where the first
 * rule that decides wins. Null employee collections become empty lists, so later checks need no
 * null guards. Rejections for disapproved and draft posts sit between the acceptance rules, so
 * reordering the checks changes who sees what.
 */
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Capture.Mobile
{
    public static class PostDetailExtensions
    {
        public static bool IsVisibileToEmployee(this PostDetail post, EmployeeSummary employee, IEnumerable<MemberSummary> organisationMembers)
        {
            if (post == null || employee == null) return false;

            var employeeRoles = employee.Roles ?? new List<OrganisationRole>();
            var employeeMemberIds = employee.KeyMemberIds ?? new List<Guid>();
            var employeeGroupIds = employee.GroupIds ?? new List<Guid>();

            var hasElevatedPermissions = employeeRoles.Any(r => r == OrganisationRole.Admin || r == OrganisationRole.Coordinator);
            
            // This is checked before the author rule, so even the post's creator cannot see a
            // disapproved post.
            if (post.WorkflowStatus == PostWorkflowStatus.Disapproved)
            {
                return false;
            }

            if (post.CreatedByUserId == employee.UserId)
            {
                return true;
            }

            // Directors and coordinators see any non-draft post, plus drafts whose member set is
            // empty; a null member set makes the second test false, since null is not equal to
            // false.
            if (employeeRoles.Contains(OrganisationRole.Director) || employeeRoles.Contains(OrganisationRole.Coordinator))
            {
                if (post.WorkflowStatus != PostWorkflowStatus.Draft
                    || post.Members?.Any() == false)
                {
                    return true;
                }
            }

            // A draft gets here only if no earlier rule accepted it.
            if (post.WorkflowStatus == PostWorkflowStatus.Draft)
            {
                return false;
            }

            if (post.EmployeePublishOption == EmployeePublishOption.IndividualEmployees
                && post.EmployeesToShareWith?.Contains(employee.Id) == true)
            {
                return true;
            }

            if (post.EmployeePublishOption == EmployeePublishOption.EmployeesInGroup
                && post.EmployeeGroupsToShareWith?.Intersect(employeeGroupIds)?.Any() == true)
            {
                return true;
            }

            if (post.EmployeePublishOption == EmployeePublishOption.AllEmployees && hasElevatedPermissions)
            {
                return true;
            }

            // Any employee linked to one of the post's member ids sees the post, whatever its
            // publish option.
            if (post.Members != null)
            {
                foreach (var postMemberId in post.Members.Keys)
                {
                    if (employeeMemberIds.Contains(postMemberId)) return true;
                }
            }

            if (hasElevatedPermissions && post.Members != null)
            {
                foreach (var postMemberId in post.Members.Keys)
                {

                    // Admins and coordinators also see posts about members who share a group with
                    // them; a member missing from organisationMembers is skipped.
                    var postMember = organisationMembers?.FirstOrDefault(m => m.Id == postMemberId);

                    if (postMember?.GroupIds?.Intersect(employeeGroupIds)?.Any() == true)
                    {
                        return true;
                    }
                }
            }
            
            if (hasElevatedPermissions && post.CreatedByProxy && !post.ConvertedToTeacher)
            {
                return true;
            }

            return false;
        }
    }
}
