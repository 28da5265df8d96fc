/*
 * Describes one task record for an HTTP call by URL, method and string values, with flags and a
 * counter for tracking its progress and retries.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;

namespace WELVOTO.Mobile.Core.Services.Models
{
    public class AmplitudeTaskInfo
        : ITask
    {
        public AmplitudeTaskInfo(string restUrl, HttpMethod method, params string[] values)
        {
            // Each instance gets a new Guid as its key; Headers and Data stay null until they are
            // set, and ErrorMessages is left out of Newtonsoft JSON output.
            Id = Guid.NewGuid();
            RestUrl = restUrl;
            Method = method;
            Values = values;
            ErrorMessages = string.Empty;
        }

        public Guid Id { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public string RestUrl { get; set; }
        public string Data { get; set; }
        public string[] Values { get; set; }
        public HttpMethod Method { get; set; }
        public bool InProcess { get; set; }
        public bool Completed { get; set; }
        public int TryCount { get; set; }

        [JsonIgnore]
        public string ErrorMessages { get; set; }
    }
}
