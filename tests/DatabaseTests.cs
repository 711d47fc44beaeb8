/*
 * Checks the database lifecycle. The first connection opens DALRENEX.db3 in the Personal folder
 * with seeded tables such as CountyCode. A second connection still sees a harvest inserted through
 * the first. UpdateTables returns a connection where that harvest is gone but seeded tables like
 * SiteVisit are present.
 */
using System;
using System.IO;
using DALRENEX.Models;
using DALRENEX.Services;
using Xamarin.Forms;
using Xunit;

namespace DALRENEX.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void FirstConnectionCopiesTheSeedAndLaterOnesKeepLocalRowsUntilUpdateTables()
        {
            Device.Start();
            var sqlite = DependencyService.Get<ISQLiteEx>();
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DALRENEX.db3");

            using (var conn = sqlite.GetConnection())
            {
                Assert.Equal(path, conn.DatabasePath);
                Assert.NotEmpty(conn.GetTableInfo("CountyCode"));
                conn.Insert(new Harvest { SpeciesId = 101, Submitted = "N" });
            }
            using (var conn = sqlite.GetConnection())
            {
                Assert.Equal(1, conn.Table<Harvest>().Count());
            }
            // UpdateTables returns its own connection, which is disposed here like the others.
            using (var conn = sqlite.UpdateTables())
            {
                Assert.Equal(0, conn.Table<Harvest>().Count());
                Assert.NotEmpty(conn.GetTableInfo("SiteVisit"));
            }
        }
    }
}
