/*
 * Wraps the employee endpoints of the server API for the mobile app. Each method builds its
 * address from TypedAppConfig.Current.BaseApiUrl, opens its own DefaultHttpClient and disposes it
 * when the call ends, so no connection state is kept between calls. Creating an employee and
 * listing all employees let failures reach the caller, while the role listing and the avatar color
 * update absorb them.
 */
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.State.Employees.Commands;
using WELVOTO.Mobile.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    /// <summary>
    /// Carries a single Message string to meet the IResponse contract.
    /// </summary>
    public class Response : WELVOTO.Mobile.Core.Services.Models.IResponse
    {
        public string Message { get; set; }
    }

    public class EmployeeService : IEmployeeService
    {
        /// <summary>
        /// A refusal reaches the caller as InvalidOperationException with the server's code
        /// (User.ForenameIsBlank, ...), which RegisterEmployeeModel shows.
        /// </summary>
        public async Task<Guid> CreateEmployee(CreateEmployee command)
        {
            Guid response = Guid.Empty;

            using (HttpClient client = new DefaultHttpClient())
            {
                var uri = TypedAppConfig.Current.BaseApiUrl + "organisation/employees/request";
                // Posts the command and reads the body as the new employee's Guid; with no catch
                // here, any failure propagates.
                response = await client.GetAsync<Guid, CreateEmployee>(uri, HttpMethod.Post, command);
            }
            return response;
        }

        public async Task<List<EmployeeSummary>> GetEmployees()
        {
            List<EmployeeSummary> response = null;

            using (HttpClient client = new DefaultHttpClient())
            {
                try
                {
                    var uri = TypedAppConfig.Current.BaseApiUrl + "organisation/employees";
                    response = await client.GetAsync<List<EmployeeSummary>>(uri, HttpMethod.Get);
                }
                catch (Exception)
                {
                    // A bare throw keeps the original stack trace, so callers see the same
                    // exception as with no handler.
                    throw;
                }
            }
            return response;
        }

        public async Task<List<EmployeeSummary>> GetEmployeesInRole(int roleId)
        {
            // Starts as an empty list, which is what the caller gets back if the request throws.
            List<EmployeeSummary> employees = new List<EmployeeSummary>();

            using (HttpClient client = new DefaultHttpClient())
            {
                try
                {
                    // For roleId 7 this gives BaseApiUrl followed directly by
                    // organisation/roles/7/employees.
                    var uri = String.Format("{0}organisation/roles/{1}/employees", TypedAppConfig.Current.BaseApiUrl, roleId);
                    employees = await client.GetAsync<List<EmployeeSummary>>(uri, HttpMethod.Get);
                }
                catch (Exception)
                {

                }
            }
            return employees;
        }

        public async Task UpdateAvatarBackgroundColor(string color)
        {
            using (HttpClient client = new DefaultHttpClient())
            {
                var uri = TypedAppConfig.Current.BaseApiUrl + "user/avatarBackgroundColor/{0}";
                try
                {
                    // Sent with HttpMethod.Put and the color; any exception is swallowed, so the
                    // caller cannot tell whether the change was stored.
                    await client.GetAsync<string>(uri, HttpMethod.Put, color);
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
