/*
 * Declares diagnostic calls: fetching an organisation summary, post, put, auth and image tests, a
 * hello request, initialisation and a download speed measurement.
 */
using Capture.Mobile.Shared.ReadModels;
using System;
using System.Threading.Tasks;

namespace Capture.Mobile.Services
{
    public interface IDiagnosticService
    {
        Task<OrganisationSummary> Get();
        Task<bool> PostTest(Guid postId);
        Task<bool> PutTest(Guid postId);
        Task<Guid> AuthTest();
        Task<bool> ImageTest();
        Task<bool> RequestHello();
        Task Init();
        Task<SpeedInfo> DownloadSpeed();
    }
}
