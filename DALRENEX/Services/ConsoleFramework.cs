using System;
using System.IO;
using DALRENEX.Models;
using Xamarin.Forms;

namespace DALRENEX.Services
{
    public class ConsoleFramework
    {
        public static ConsoleFramework Instance { get; } = new ConsoleFramework();

        /// <summary>
        /// The harvest being entered on the current screens.
        /// </summary>
        public static Harvest CurrentHarvest { get; set; }

        /// <summary>
        /// Setting: the harvest server that unsubmitted harvests and site visits are posted to.
        /// </summary>
        public static string HarvestServerAddress { get; set; } = "http://localhost:5080/";

        /// <summary>
        /// Setting: the web map that holds the management-unit layers.
        /// </summary>
        public static string ManagementUnitMapAddress { get; set; } = "http://localhost:5080/managementunits.json";

        /// <summary>
        /// Harvests plus site visits that still wait to be sent.
        /// </summary>
        public int CountBadgeTotal()
        {
            using (var conn = DependencyService.Get<ISQLiteEx>().GetConnection())
            {
                return conn.Table<Harvest>().Count(h => h.Submitted == "N")
                    + conn.Table<SiteVisit>().Count(v => v.Submitted == "N");
            }
        }

        public CountyCode GetCountyCode(long id)
        {
            using (var conn = DependencyService.Get<ISQLiteEx>().GetConnection())
            {
                return conn.Find<CountyCode>(id);
            }
        }

        public string GetOfflineMapDirectory()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "OfflineMaps");
        }
    }
}
