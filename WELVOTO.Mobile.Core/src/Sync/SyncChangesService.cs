/*
 * Fetches change messages from the server and passes them to an ISyncService in batches, reporting
 * progress through two static events. The public entry points differ only in their endpoint: the
 * sync and proxy routes each have a GetChanges and a GetLastChangeId URL built from
 * DeviceSettings.Instance.ApiBaseUrl. A full sync reads its starting point from SyncStore, posts
 * it, then applies the returned list in chunks of 50. A static flag lets only one sync run at a
 * time across both routes. Errors inside a sync are swallowed, so a failed sync simply ends early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WELVOTO.Mobile.Core.Extensions;
using WELVOTO.Mobile.Models.Transport;
using Newtonsoft.Json;
using WELVOTO.Mobile.Core.State;
using System.Net.Http;

namespace WELVOTO.Mobile.Core.Sync
{
    public class SyncChangesService
    {
        /// <summary>
        /// 0 while idle, 1 while a sync runs; it is swapped atomically so that two concurrent
        /// callers cannot both start.
        /// </summary>
        private static int _syncLockCount = 0;

        /// <summary>
        /// Carries the fraction, from 0 to 1, of messages applied so far; the sender is null.
        /// </summary>
        public static event EventHandler<double> SyncProgressUpdated;
        /// <summary>
        /// Raised at the start and again about once a second while the change request is pending,
        /// so listeners can treat it as a heartbeat.
        /// </summary>
        public static event EventHandler SyncProgressStarted;

        public static async Task<Guid> GetLastChangeId()
        {
            return await GetLastChangeId($"{DeviceSettings.Instance.ApiBaseUrl}sync/GetLastChangeId");
        }

        public static async Task SyncChanges(ISyncService syncService)
        {
            var syncUrl = $"{DeviceSettings.Instance.ApiBaseUrl}sync/GetChanges";
            await SyncChanges(syncService, syncUrl);
        }


        public static async Task SyncChangesForProxy(ISyncService syncService)
        {
            var syncUrl = $"{DeviceSettings.Instance.ApiBaseUrl}proxy/GetChanges";
            await SyncChanges(syncService, syncUrl);
        }

        /// <summary>
        /// Gets the last change id that device performed a sync on.
        /// </summary>
        public static async Task<Guid> GetLastChangeIdForProxy()
        {
            return await GetLastChangeId($"{DeviceSettings.Instance.ApiBaseUrl}proxy/GetLastChangeId");
        }


        /// <summary>
        /// Reads up to 100 changes after the given one without applying them; the diagnostics
        /// page times this call. A failed request gives null.
        /// </summary>
        public static async Task<List<Message>> ChangesSince(Guid changeId)
        {
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    // The doubled braces leave a literal {0} placeholder in the URL, with the
                    // change id passed separately as the last argument.
                    return await client.GetAsync<List<Message>>($"{DeviceSettings.Instance.ApiBaseUrl}sync/changes/{{0}}/100", HttpMethod.Get, changeId.ToString());
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        private static async Task SyncChanges(ISyncService syncService, string syncUrl)
        {
            // If another sync already holds the flag, this call returns at once without syncing,
            // and its task completes normally.
            if (Interlocked.Exchange(ref _syncLockCount, 1) != 0) return;

            using (var client = new DefaultHttpClient())
            {
                try
                {
                    SyncProgressStarted?.Invoke(null, null);
                    // The last change id is kept as a string; a missing or unparsable value falls
                    // back to Guid.Empty.
                    var lastChangeIdString = (await SyncStore.Instance).LastChangeId;
                    var lastChangeId = Guid.Empty;
                    Guid tempId;
                    if (!string.IsNullOrEmpty(lastChangeIdString) && Guid.TryParse(lastChangeIdString, out tempId))
                    {
                        lastChangeId = tempId;
                    }

                    // The request is started but not awaited yet, so that the loop below can poll
                    // it.
                    var changesTask = client.GetAsync<List<Message>, Guid>(syncUrl, HttpMethod.Post, lastChangeId, timeout: HttpClientExtensions.SyncTimeout);

                    while (!changesTask.IsCanceled && !changesTask.IsCompleted && !changesTask.IsFaulted)
                    {
                        await Task.Delay(1000);
                        SyncProgressStarted?.Invoke(null, null);
                    }

                    // A faulted or cancelled request throws here and is caught below, ending the
                    // sync with no progress events.
                    var changes = await changesTask;

                    var totalCount = changes.Count;
                    var batchAmount = 50;
                    var processed = 0;
                    // Example: 120 changes give batches of 50, 50 and 20, with progress reported
                    // as 50/120≈0.42, 100/120≈0.83 and 1.0.
                    var currentBatch = changes.Take(batchAmount).ToList();

                    // An empty list raises no 0 event and skips the loop, going straight to the
                    // final 1.
                    if (totalCount > 0)
                    {
                        SyncProgressUpdated?.Invoke(null, 0);
                    }

                    while (currentBatch.Any())
                    {
                        // Each batch is fully applied before the next one is taken, so messages
                        // reach the service in list order.
                        await syncService.BatchUpdateFromMessages(currentBatch);
                        processed += currentBatch.Count;
                        currentBatch = changes.Skip(processed).Take(batchAmount).ToList();
                        SyncProgressUpdated?.Invoke(null, ((double)processed / totalCount));
                    }

                    SyncProgressUpdated?.Invoke(null, 1);
                }
                catch (Exception)
                {
                }
            }
            // Runs after the using block, so a sync that failed inside the try still clears the
            // flag.
            Interlocked.Exchange(ref _syncLockCount, 0);
        }

        private static async Task<Guid> GetLastChangeId(string lastChangeUrl)
        {
            var lastChangeId = Guid.Empty;
            using (var client = new DefaultHttpClient())
            {
                try
                {
                    // Any failure leaves Guid.Empty, so callers see the same result for an
                    // unreachable server as for a server that returns an empty Guid.
                    lastChangeId = await client.GetAsync<Guid>(lastChangeUrl, HttpMethod.Post);
                }
                catch (Exception)
                {
                }
            }
            return lastChangeId;
        }

    }
}
