/*
 * Describes one REST call that runs as a task for a user, optionally tied to an item and to files
 * for upload. It carries default headers, dependency ids, retry and failure counters and error
 * texts, and its Id keys it in TaskList and TaskStore.
 */
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Core.Serialization.Converters;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace WELVOTO.Mobile.Core.Services.Models
{
    public class RestTaskInfo
        : ITask
    {
        /// <summary>
        /// The URL parameters come last as params; isUpload and filePaths must be passed, filePaths
        /// even as null, for positional parameters to be used.
        /// </summary>
        public RestTaskInfo(Guid userId, string restUrl, HttpMethod method, Guid? itemId, bool isUpload = false, List<string> filePaths = null, params string[] urlParameters)
        {
            Id = System.Guid.NewGuid();
            UserId = userId;
            RestUrl = restUrl;
            Method = method;
            ItemId = itemId;
            IsUpload = isUpload;
            FilePaths = filePaths;
            // With no trailing arguments, params gives an empty array here, not null.
            Values = urlParameters;
            ErrorMessages = string.Empty;
            // Headers start as the shared default set; Data, DependentTaskIds and
            // OperatingSystemTaskId stay null until assigned.
            Headers = HttpClientExtensions.GetDefaultHeaders();
        }

        public Guid Id { get; set; }
        public Guid? ItemId { get; set; }
        public Guid UserId { get; set; }
        public string OperatingSystemTaskId { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public string RestUrl { get; set; }
        public HttpMethod Method { get; set; }
        public string Data { get; set; }
        public string[] Values { get; set; }
        public bool IsUpload { get; set; }
        public List<string> FilePaths { get; set; }
        public List<Guid> DependentTaskIds { get; set; }
        public bool InProcess { get; set; }
        public bool Completed { get; set; }
        public int TryCount { get; set; }
        public int FailedCount { get; set; }
        /// <summary>
        /// This converter lets an error stored as a number, boolean or JSON object still
        /// deserialize into this string.
        /// </summary>
        [JsonConverter(typeof(ObjectToStringConverter))]
        public string ErrorMessages { get; set; }
        public string[] ErrorMessagesTreatAsSuccess { get; set; }
    }
}
