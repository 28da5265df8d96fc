/*
 * Declares asynchronous listing of document summaries for one organisation, identified by its
 * Guid.
 */
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public interface IDocumentsService
    {
        Task<List<DocumentSummary>> GetDocuments(Guid organisationId);
    }
}
