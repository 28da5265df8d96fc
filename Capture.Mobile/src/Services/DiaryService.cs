/*
 * Calls the diary endpoints of the remote API for one organisation member: listing entries,
 * creating general, arrival, departure, food, sleep and nappy entries, updating single fields,
 * deleting entries, and adding or removing attachments. Every method except the attachment upload
 * opens a DefaultHttpClient, appends a route template to TypedAppConfig.Current.BaseApiUrl, and
 * passes the HttpMethod, any body and the ids as trailing strings to GetAsync. The two list calls
 * return the deserialised entries or null, and the write calls return an ApiResponse. The
 * attachment upload instead hands a RestTaskInfo to RestService.SendRequest. Some methods catch
 * every exception and others catch only InvalidOperationException, so other failures in the latter
 * reach the caller as a faulted task. The class declares no fields of its own, so the calls can be
 * made in any order.
 */
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Services;
using WELVOTO.Mobile.Core.Services.Models;
using WELVOTO.Mobile.Core.State;
using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.WriteModels;
using Capture.Mobile.Shared.Enums;

namespace Capture.Mobile.Services
{
	/// <summary>
	/// Each call builds its own client inside a using block, so nothing is shared between requests.
	/// The URL templates carry {0}, {1} and {2} placeholders that are filled from the trailing
	/// string arguments in order.
	/// </summary>
	public class DiaryService : BaseService, IDiaryService
    {
        /// <summary>
        /// On any exception the result stays null, so callers must tell a null (failed) apart from
        /// an empty list (no entries).
        /// </summary>
        public async Task<List<IDiaryEntry>> ListDiaryEntries(Guid organisationMemberId)
        {
            List<IDiaryEntry> response = null;
            // The {0} stays literal in this string because GetAsync fills it from the organisation
            // member id passed below.
            string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries";

            // The await happens inside the using block, so the client is disposed only after the
            // reply has been received and deserialised.
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    // The organisation member id fills the {0} in "diary/{0}/entries".
                    response = await client.GetAsync<List<IDiaryEntry>>(url, HttpMethod.Get, organisationMemberId.ToString());
                }
                catch (Exception)
                {
                }
            }

            // Both paths reach this line: it returns the deserialised list on success, or the
            // initial null when GetAsync threw.
            return response;
        }

        /// <summary>
        /// This uses the same route as ListDiaryEntries with a dateRange suffix added. startDate
        /// and endDate are sent as given, and their order is not checked here.
        /// </summary>
        public async Task<List<IDiaryEntry>> ListDiaryEntriesByDate(Guid organisationMemberId, DateTime startDate, DateTime endDate)
        {
            List<IDiaryEntry> response = null;
            // The dates are formatted here with the sortable "s" pattern, while {0} is left for
            // the client to fill. For example, 3 May 2021 09:30 becomes "2021-05-03T09:30:00" with
            // no zone suffix, so the range is sent as the local wall-clock time.
            string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries" + string.Format("/dateRange?startDate={0:s}&endDate={1:s}", startDate, endDate);

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    // Any exception is swallowed and null is returned, just as in the unfiltered
                    // list.
                    response = await client.GetAsync<List<IDiaryEntry>>(url, HttpMethod.Get, organisationMemberId.ToString());
                }
                catch (Exception)
                {
                }
            }

            // Null here means GetAsync threw. A successful call returns the deserialised list,
            // which may be empty.
            return response;
        }

        /// <summary>
        /// Failures come back as an error ApiResponse that carries the exception message rather
        /// than being thrown. The server's reply body is read but discarded.
        /// </summary>
        public async Task<ApiResponse> CreateGeneralEntry(Guid organisationMemberId, CreateDiaryGeneralEntry entry)
        {
            // The client is constructed outside the try, so an exception from the
            // DefaultHttpClient constructor escapes as a faulted task instead of becoming an error
            // ApiResponse.
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    // The URL is built inside the try, so a failure while reading
                    // TypedAppConfig.Current is also reported as an error ApiResponse.
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/general";

                    // The entry object is the POST body, and the member id is the only URL
                    // argument. The generic arguments name the reply type first, then the body
                    // type.
                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response, CreateDiaryGeneralEntry>(url, HttpMethod.Post, entry, organisationMemberId.ToString());

                    // Returning from inside the using block still disposes the client before the
                    // caller resumes.
                    return ApiResponse.SuccessResponse();
                }
                catch (Exception ex)
                {
                    // Only the message is kept, so the exception type and stack trace do not reach
                    // the caller.
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        public async Task<ApiResponse> UpdateGeneralEntryDescription(Guid organisationMemberId, Guid entryId, string description)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    // The member id fills {0} and the entry id fills {1}, in the order of the
                    // trailing arguments below.
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/general/{1}/description";

                    // Unlike the other updates, this call expects a plain string reply. A reply
                    // that cannot be read as a string therefore fails, even if the server applied
                    // the change.
                    await client.GetAsync<string, string>(url, HttpMethod.Put, description, organisationMemberId.ToString(), entryId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (Exception ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        /// <summary>
        /// The upload goes through RestService.SendRequest, not a direct client, and is described
        /// by a RestTaskInfo that holds the current user id, the file to upload and the three URL
        /// segments.
        /// </summary>
        public async Task<ApiResponse> AddGeneralEntryAttachment(Guid organisationMemberId, Guid entryId, Guid artifactId, string filePath)
        {
            // RestTaskInfo is given a list of files, so the single path is wrapped in a
            // one-element list.
            List<string> lstFilePaths = new List<string>() { filePath };
            // The segment order must match the {0}/{1}/{2} placeholders: member, then entry, then
            // artifact.
            string[] urlSegments = { organisationMemberId.ToString(), entryId.ToString(), artifactId.ToString() };
            // The route template is passed without TypedAppConfig.Current.BaseApiUrl, unlike the
            // direct-client calls. The member id is passed on its own as well as inside the URL
            // segments.
            var _taskInfo = new RestTaskInfo(DeviceSettings.Instance.UserId,
                                             "diary/{0}/entries/general/{1}/attachments/{2}",
                                             HttpMethod.Post,
                                             organisationMemberId,
                                             true,
                                             lstFilePaths,
                                             urlSegments);
            try
            {
                // Any value from SendRequest is ignored. Reaching the next line without an
                // exception counts as success.
                await WELVOTO.Mobile.Core.Services.RestService.SendRequest(_taskInfo);
                return ApiResponse.SuccessResponse();
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException is turned into an error ApiResponse. Any other
                // exception from SendRequest propagates to the caller.
                return ApiResponse.ErrorResponse(ex.Message);
            }
        }

        /// <summary>
        /// The dependentTaskIds argument is not read here.
        /// </summary>
        public async Task<ApiResponse> RemoveGeneralEntryAttachment(Guid organisationMemberId, Guid entryId, Guid artifactId, List<Guid> dependentTaskIds)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    // This is the same route as the upload in AddGeneralEntryAttachment, but the
                    // request goes directly through the client with DELETE rather than through
                    // RestService.
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/general/{1}/attachments/{2}";

                    // This overload takes no body type, so only the three ids are sent, filling
                    // {0}, {1} and {2} in order.
                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response>(url, HttpMethod.Delete, organisationMemberId.ToString(), entryId.ToString(), artifactId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (Exception ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        /// <summary>
        /// Like CreateGeneralEntry, this catches every exception, so any failure, including one
        /// while reading the config, becomes an error ApiResponse.
        /// </summary>
        public async Task<ApiResponse> CreateArrivalEntry(Guid organisationMemberId, CreateDiaryArrivalEntry entry)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/arrival";

                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response, CreateDiaryArrivalEntry>(url, HttpMethod.Post, entry, organisationMemberId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (Exception ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        /// <summary>
        /// Only InvalidOperationException is caught in this method. Other exceptions, such as one
        /// from reading the config, propagate out of the returned task.
        /// </summary>
        public async Task<ApiResponse> CreateDepartureEntry(Guid organisationMemberId, CreateDiaryDepartureEntry entry)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/departure";

                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response, CreateDiaryDepartureEntry>(url, HttpMethod.Post, entry, organisationMemberId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (InvalidOperationException ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        /// <summary>
        /// This follows the same pattern as CreateDepartureEntry: a POST to the food route, where
        /// only InvalidOperationException becomes an error ApiResponse.
        /// </summary>
        public async Task<ApiResponse> CreateFoodEntry(Guid organisationMemberId, CreateDiaryFoodEntry entry)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/food";

                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response, CreateDiaryFoodEntry>(url, HttpMethod.Post, entry, organisationMemberId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (InvalidOperationException ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        /// <summary>
        /// The DiaryFoodQuantity value is sent as the PUT body. As in the food create call,
        /// exceptions other than InvalidOperationException reach the caller.
        /// </summary>
        public async Task<ApiResponse> UpdateFoodEntryQuantity(Guid organisationMemberId, Guid entryId, DiaryFoodQuantity quantity)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/food/{1}/quantity";

                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response, DiaryFoodQuantity>(url, HttpMethod.Put, quantity, organisationMemberId.ToString(), entryId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (InvalidOperationException ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        public async Task<ApiResponse> UpdateFoodEntryDescription(Guid organisationMemberId, Guid entryId, string description)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/food/{1}/description";

                    // The reply is typed as the transport Response here, whereas the general-entry
                    // description update expects a plain string reply.
                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response, string>(url, HttpMethod.Put, description, organisationMemberId.ToString(), entryId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (InvalidOperationException ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        /// <summary>
        /// This catches every exception, unlike the food and departure creates, so any failure
        /// comes back as an error ApiResponse.
        /// </summary>
        public async Task<ApiResponse> CreateSleepEntry(Guid organisationMemberId, CreateDiarySleepEntry entry)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/sleep";

                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response, CreateDiarySleepEntry>(url, HttpMethod.Post, entry, organisationMemberId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (Exception ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        /// <summary>
        /// The duration is sent as an unsigned 32-bit body, so negative values cannot be expressed.
        /// </summary>
        public async Task<ApiResponse> UpdateSleepEntryDuration(Guid organisationMemberId, Guid entryId, UInt32 duration)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/sleep/{1}/duration";

                    // The member id fills {0} and the entry id fills {1}. The duration itself
                    // travels in the body, not the URL.
                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response, UInt32>(url, HttpMethod.Put, duration, organisationMemberId.ToString(), entryId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (Exception ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        /// <summary>
        /// Only InvalidOperationException is caught here, unlike UpdateNappyEntryState below, which
        /// turns every exception into an error ApiResponse.
        /// </summary>
        public async Task<ApiResponse> CreateNappyEntry(Guid organisationMemberId, CreateDiaryNappyEntry entry)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/nappy";

                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response, CreateDiaryNappyEntry>(url, HttpMethod.Post, entry, organisationMemberId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (InvalidOperationException ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        public async Task<ApiResponse> UpdateNappyEntryState(Guid organisationMemberId, Guid entryId, DiaryNappyState state)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/nappy/{1}/state";

                    // The DiaryNappyState value is the PUT body, so how the enum is written
                    // depends on the client's serializer.
                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response, DiaryNappyState>(url, HttpMethod.Put, state, organisationMemberId.ToString(), entryId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (Exception ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        /// <summary>
        /// This removes the entry whatever its kind, through the shared "entries/{1}" route.
        /// </summary>
        public async Task<ApiResponse> DeleteEntry(Guid organisationMemberId, Guid entryId)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/{1}";

                    // This DELETE carries no body. The member id fills {0} and the entry id fills
                    // {1}.
                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response>(url, HttpMethod.Delete, organisationMemberId.ToString(), entryId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (Exception ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }

        public async Task<ApiResponse> UpdateEntryRecordedDate(Guid organisationMemberId, Guid entryId, DateTime dateRecorded)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    // The route has no entry-kind segment, so this one method is used whatever the
                    // kind of entry.
                    string url = TypedAppConfig.Current.BaseApiUrl + "diary/{0}/entries/{1}/dateRecorded";

                    // The DateTime is serialised by the client, so any time-zone handling depends
                    // on its serializer, unlike the "s" format used for the range query.
                    await client.GetAsync<WELVOTO.Mobile.Models.Transport.Response, DateTime>(url, HttpMethod.Put, dateRecorded, organisationMemberId.ToString(), entryId.ToString());

                    return ApiResponse.SuccessResponse();
                }
                catch (Exception ex)
                {
                    return ApiResponse.ErrorResponse(ex.Message);
                }
            }
        }
    }
}
