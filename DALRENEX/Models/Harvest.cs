/*
 * SQLite-mapped records: harvests with species-based category tests, a big-game subtype that adds
 * a management unit, site visits, county coordinates and named map units. Harvest and SiteVisit
 * share the Submitted flag: the badge count and the sync code select rows whose flag is "N", and
 * the sync code sets it to "Y" once the server accepts the row.
 */
using SQLite;

namespace DALRENEX.Models
{
    public class Harvest
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public long SpeciesId { get; set; }
        public long? CountyId { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// "N" waits to be sent, "Y" has been sent, "b" returns to the summary page.
        /// </summary>
        public string Submitted { get; set; }
        public string autoHarvestLocation { get; set; }

        public bool IsTurkey() => SpeciesId == 1;
        /// <summary>
        /// Small game is whatever is neither turkey nor big game, so any other species id, such as
        /// 5, lands here.
        /// </summary>
        public bool IsSmallGame() => !IsTurkey() && !IsBigGame();
        // Whitetail deer, mule deer and pronghorn.
        public bool IsBigGame() => SpeciesId == 101 || SpeciesId == 110 || SpeciesId == 114;
    }

    public class BigGameHarvest : Harvest
    {
        public string ManagementUnit { get; set; }
    }

    public class SiteVisit
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public string Submitted { get; set; }
    }

    public class CountyCode
    {
        [PrimaryKey]
        public long Id { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class MapUnit
    {
        public string Name { get; set; }
    }
}
