/*
 * Lists the document summaries for one organisation from the API, opening and disposing a
 * DefaultHttpClient for each call.
 */
using Capture.Mobile.Services.LocalModels;
using Capture.Mobile.Shared.ReadModels;
using WELVOTO.Mobile.Core.Extensions;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public class DocumentsService : BaseService, IDocumentsService
    {
        public async Task<List<DocumentSummary>> GetDocuments(Guid organisationId)
        {
            // Starting from an empty list means a caught InvalidOperationException gives back an
            // empty list rather than null, while other exception types propagate.
            List<DocumentSummary> response = new List<DocumentSummary>();
            string url = TypedAppConfig.Current.BaseApiUrl + "documents/organisation/{0}";

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    // Unlike the artifact request, no timeout argument is passed here, and
                    // organisationId fills {0}.
                    response = await client.GetAsync<List<DocumentSummary>>(url, HttpMethod.Get, organisationId.ToString());
                }
                catch (InvalidOperationException)
                {
                }
            }

            return response;
        }
    }
}
