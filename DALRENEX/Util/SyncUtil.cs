/*
 * Sends pending harvests and site visits to the harvest server and marks each one sent once the
 * server accepts it. Each send method opens its own SQLite connection and reads the rows whose
 * Submitted is "N" into a list. It then posts them one at a time and updates only the rows whose
 * post succeeded, so a failed post leaves its row for the next pass.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using DALRENEX.Models;
using DALRENEX.Services;
using Xamarin.Forms;

namespace DALRENEX.Util
{
    /// <summary>
    /// Posts records that were saved without a signal to the harvest server.
    /// </summary>
    public static class SyncUtil
    {
        /// <summary>
        /// One client is shared by every post, and a request that runs past 30 seconds throws,
        /// which Post counts as a failure.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static async Task OfflineEntrySend()
        {
            using (var conn = DependencyService.Get<ISQLiteEx>().GetConnection())
            {
                foreach (var harvest in conn.Table<Harvest>().Where(h => h.Submitted == "N").ToList())
                {
                    if (await Post("harvest", harvest))
                    {
                        harvest.Submitted = "Y";
                        conn.Update(harvest);
                    }
                }
            }
        }

        public static async Task OfflineSiteVisitSend()
        {
            using (var conn = DependencyService.Get<ISQLiteEx>().GetConnection())
            {
                foreach (var visit in conn.Table<SiteVisit>().Where(v => v.Submitted == "N").ToList())
                {
                    if (await Post("sitevisit", visit))
                    {
                        visit.Submitted = "Y";
                        conn.Update(visit);
                    }
                }
            }
        }

        // A failed request (no signal) leaves the record pending for the next pass.
        static async Task<bool> Post<T>(string path, T record)
        {
            try
            {
                var response = await client.PostAsJsonAsync(new Uri(new Uri(ConsoleFramework.HarvestServerAddress), path), record);
                // A non-success status returns false rather than throwing, so the record stays
                // "N".
                return response.IsSuccessStatusCode;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
