/*
 * Tests the background resend of records saved offline. Rows marked Submitted "N" count toward the
 * badge total. After a relaunch they are posted to a local HarvestServer, and the background
 * service then stops once nothing is pending. The second test points the server address at an
 * unreachable port and checks that failed sends leave both records pending. Each test begins with
 * Device.Start, which powers the host on in a new temporary folder, so rows from other tests are
 * not present.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android;
using DALRENEX.Models;
using DALRENEX.Services;
using DALRENEX.Util;
using Stubs;
using Xamarin.Forms;
using Xunit;

namespace DALRENEX.Tests
{
    public class BackgroundTests
    {
        /// <summary>
        /// Adds two pending rows and one already submitted with "Y", so a badge total of 2 shows
        /// that submitted rows are not counted.
        /// </summary>
        static void AddPendingHarvestAndSiteVisit()
        {
            using (var conn = DependencyService.Get<ISQLiteEx>().GetConnection())
            {
                conn.Insert(new Harvest { SpeciesId = 101, Submitted = "N" });
                conn.Insert(new SiteVisit { Submitted = "N" });
                conn.Insert(new SiteVisit { Submitted = "Y" });
            }
        }

        [Fact]
        public void StartWithPendingRecordsResendsThemWithinAMinute()
        {
            using (var server = new HarvestServer())
            {
                ConsoleFramework.HarvestServerAddress = server.Address;
                Device.Start();
                AddPendingHarvestAndSiteVisit();
                Assert.Equal(2, ConsoleFramework.Instance.CountBadgeTotal());

                Device.Relaunch();

                // The relaunch must post the notification with this id, and its channel must
                // already be registered with Host.Notifications.
                var notification = Host.Notifications.Posted[86567306];
                Assert.True(Host.Notifications.Channels.ContainsKey(notification.ChannelId));
                // The first pass sends only when its minute's wait ran past the wall clock's minute,
                // else the second pass does.
                Device.Until(() => server.Records.Count == 2, 130);
                // The harvest is expected to be sent before the site visit.
                Assert.Equal(new[] { "/harvest", "/sitevisit" }, server.Records.Select(r => r.Path));
                Device.Until(() => ConsoleFramework.Instance.CountBadgeTotal() == 0);

                // With nothing pending it stops itself at its next pass and sends nothing more.
                Device.Until(() => Host.RunningServices.Count == 0, 70);
                using (var conn = DependencyService.Get<ISQLiteEx>().GetConnection())
                {
                    conn.Insert(new SiteVisit { Submitted = "N" });
                }
                // 125 seconds is longer than two one-minute passes. If the stopped service still
                // ran, the new site visit would add a third path to the list.
                Thread.Sleep(125000);
                Assert.Equal(new[] { "/harvest", "/sitevisit" }, server.Records.Select(r => r.Path));
            }
        }

        [Fact]
        public async Task WithoutASignalRecordsStayPending()
        {
            Device.Start();
            AddPendingHarvestAndSiteVisit();
            // Set after the inserts, so only the sends see the address. Nothing is expected to
            // listen on port 1, so each send fails.
            ConsoleFramework.HarvestServerAddress = "http://localhost:1/";

            await SyncUtil.OfflineEntrySend();
            await SyncUtil.OfflineSiteVisitSend();

            Assert.Equal(2, ConsoleFramework.Instance.CountBadgeTotal());
        }
    }
}
