/*
 * Declares diary operations, each scoped by an organisation member Guid: listing entries, all or
 * within a date range, and creating, editing and deleting typed entries. Every write returns an
 * ApiResponse. Each entry kind has its own create command and field-specific update methods, while
 * deletion and recorded-date changes apply to any entry by id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Capture.Mobile.Shared.Enums;
using Capture.Mobile.Shared.ReadModels;
using Capture.Mobile.Shared.WriteModels;

namespace Capture.Mobile.Services
{
    public interface IDiaryService
    {
        /// <summary>
        /// Entries come back as IDiaryEntry so that different entry kinds share one list.
        /// </summary>
        Task<List<IDiaryEntry>> ListDiaryEntries(Guid organisationMemberId);
        Task<List<IDiaryEntry>> ListDiaryEntriesByDate(Guid organisationMemberId, DateTime startDate, DateTime endDate);

        Task<ApiResponse> CreateGeneralEntry(Guid organisationMemberId, CreateDiaryGeneralEntry entry);
        Task<ApiResponse> UpdateGeneralEntryDescription(Guid organisationMemberId, Guid entryId, string description);
        Task<ApiResponse> AddGeneralEntryAttachment(Guid organisationMemberId, Guid entryId, Guid artifactId, string filePath);
        /// <summary>
        /// Removal takes the Guids of dependent tasks alongside the artifact id.
        /// </summary>
        Task<ApiResponse> RemoveGeneralEntryAttachment(Guid organisationMemberId, Guid entryId, Guid artifactId, List<Guid> dependentTaskIds);

        Task<ApiResponse> CreateArrivalEntry(Guid organisationMemberId, CreateDiaryArrivalEntry entry);
        Task<ApiResponse> CreateDepartureEntry(Guid organisationMemberId, CreateDiaryDepartureEntry entry);

        Task<ApiResponse> CreateFoodEntry(Guid orgnisationMemberId, CreateDiaryFoodEntry entry);
        Task<ApiResponse> UpdateFoodEntryQuantity(Guid organisationMemberId, Guid entryId, DiaryFoodQuantity quantity);
        Task<ApiResponse> UpdateFoodEntryDescription(Guid organisationMemberId, Guid entryId, string description);

        Task<ApiResponse> CreateSleepEntry(Guid organisationMemberId, CreateDiarySleepEntry entry);
        /// <summary>
        /// Duration is a uint, so a negative value cannot be passed.
        /// </summary>
        Task<ApiResponse> UpdateSleepEntryDuration(Guid organisationMemberId, Guid entryId, uint duration);

        Task<ApiResponse> CreateNappyEntry(Guid orgnisationMemberId, CreateDiaryNappyEntry entry);
        Task<ApiResponse> UpdateNappyEntryState(Guid organisationMemberId, Guid entryId, DiaryNappyState state);

        /// <summary>
        /// Delete and the recorded-date update take only the entry id, not its kind.
        /// </summary>
        Task<ApiResponse> DeleteEntry(Guid organisationMemberId, Guid entryId);
        Task<ApiResponse> UpdateEntryRecordedDate(Guid organisationMemberId, Guid entryId, DateTime dateRecorded);
    }
}
