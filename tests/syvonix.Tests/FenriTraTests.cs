/*
 * Drives fenriTra against a fresh database and a TrackingService standing in for the account, then
 * polls db_olddatalog until every row's endTime equals today before reading the archive tables.
 * ArchiveFrom sets where each asset starts, Reached reports progress, and Archived reads one day's
 * table. Each test therefore seeds, starts a Worker, waits, and asserts in that order. The first
 * test checks where two past days land; the second checks days with no readings and an asset
 * resumed from the InProgress marker.
 */
using System;
using System.Data;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace syvonix.Tests
{
    /// <summary>
    /// fenriTra, the built program, archiving past days: the readings of day D go to the table
    /// pelbetia_archived(D + 1), and db_olddatalog holds that table day once the day is done.
    /// </summary>
    [Collection("workers")]
    public class FenriTraTests
    {
        /// <summary>
        /// This is the endTime the second test writes to mark an asset that was stopped midway.
        /// Reached compares against it before parsing, so a row holding it never counts as
        /// finished.
        /// </summary>
        private const string InProgress = "1000-01-01 00:00:00";
        private readonly Display display;

        public FenriTraTests(Display display)
        {
            this.display = display;
        }

        /// <summary>
        /// The name carries the table's day with no separators. Readings of day D live in the table
        /// named for D+1, so passing today finds yesterday's readings.
        /// </summary>
        private static string Table(DateTime day)
        {
            return "pelbetia_archived" + day.ToString("yyyyMMdd");
        }

        private static DataTable Archived(DateTime tableDay)
        {
            return Suite.Query("SELECT assetCode, deviceTime, assetName FROM " + Table(tableDay) + " ORDER BY assetCode, deviceTime;");
        }

        /// <summary>
        /// All also returns true when db_olddatalog has no rows. With today as the argument, a true
        /// result means yesterday's readings have been written and no later day is due.
        /// </summary>
        private static bool Reached(DateTime day)
        {
            return Suite.Column("SELECT endTime FROM db_olddatalog;").All(end => end != InProgress && Convert.ToDateTime(end) == day);
        }

        private static void ArchiveFrom(DateTime day)
        {
            // @p0 fills both columns with the same date and no time, so every asset starts from
            // that day with nothing in progress.
            Suite.Execute("UPDATE db_olddatalog SET startTime=@p0, endTime=@p0;", day.ToString("yyyy-MM-dd"));
        }

        [Fact]
        public void Archive_stores_each_past_day_in_its_table_up_to_yesterday()
        {
            Suite.FreshDatabase();
            DateTime today = Suite.Today;
            // Starting three days back, day -3 has no readings, so no table for day -2 should
            // appear. Today's readings at 7:00 and 8:00 are not past yet, so no table for tomorrow
            // should appear either.
            ArchiveFrom(today.AddDays(-3));
            // A password with form characters.
            Suite.Execute("UPDATE db_profileaccount SET password=@p0;", "demo&1+2=3");
            JObject account = Suite.Account("DEMO-KEY-0001",
                Suite.Asset("1011", "Truck 101", today.AddDays(-2).AddHours(8), today.AddDays(-2).AddHours(17), today.AddDays(-1).AddHours(9), today.AddHours(7)),
                Suite.Asset("2022", "Van 202", today.AddDays(-1).AddHours(10), today.AddDays(-1).AddHours(11), today.AddHours(8)));
            // This matches the password stored in db_profileaccount, so both sides hold the same
            // form characters.
            account["accounts"][0]["passCode"] = "demo&1+2=3";
            using (TrackingService service = new TrackingService(account))
            using (Worker worker = new Worker("fenriTra", service, display))
            {
                Suite.WaitFor(() => Reached(today), "db_olddatalog to reach yesterday's table");

                DataTable first = Archived(today.AddDays(-1));
                // The table for day -1 holds only day -2's readings: 1011 at 8:00 and 17:00,
                // sorted by assetCode and then deviceTime.
                Assert.Equal(new[] { "1011", "1011" }, first.Rows.Cast<DataRow>().Select(r => (string)r["assetCode"]));
                Assert.Equal(new[] { today.AddDays(-2).AddHours(8), today.AddDays(-2).AddHours(17) }, first.Rows.Cast<DataRow>().Select(r => (DateTime)r["deviceTime"]));
                Assert.Equal("Truck 101", first.Rows[0]["assetName"]);
                DataTable second = Archived(today);
                Assert.Equal(new[] { "1011", "2022", "2022" }, second.Rows.Cast<DataRow>().Select(r => (string)r["assetCode"]));
                // Today's table holds yesterday's readings: 1011 at 9:00, then 2022 at 10:00 and
                // 11:00. Every row is dated yesterday.
                Assert.All(second.Rows.Cast<DataRow>(), r => Assert.Equal(today.AddDays(-1), ((DateTime)r["deviceTime"]).Date));
                Assert.DoesNotContain(Table(today.AddDays(1)), Suite.Column("SHOW TABLES;"));
                Assert.DoesNotContain(Table(today.AddDays(-2)), Suite.Column("SHOW TABLES;"));
            }
        }

        [Fact]
        public void Days_without_data_move_on_and_an_asset_left_in_progress_is_redone()
        {
            Suite.FreshDatabase();
            DateTime today = Suite.Today;
            // From two days back, 1011 has readings five days ago and today but none in between,
            // and 2022 has none at all. The worker must step past each empty day to today without
            // creating any archive table.
            ArchiveFrom(today.AddDays(-2));
            using (TrackingService service = new TrackingService(Suite.Account("DEMO-KEY-0001",
                Suite.Asset("1011", "Truck 101", today.AddDays(-5).AddHours(8), today.AddHours(7)),
                Suite.Asset("2022", "Van 202"))))
            using (Worker worker = new Worker("fenriTra", service, display))
            {
                Suite.WaitFor(() => Reached(today), "db_olddatalog to pass the days without data");
                Assert.DoesNotContain(Suite.Column("SHOW TABLES;"), t => t.StartsWith("pelbetia_archived"));
            }

            // Asset 1011 was stopped while it inserted yesterday's readings into today's table;
            // asset 2022, after it, is two days behind.
            DateTime yesterday = today.AddDays(-1);
            Suite.Execute("UPDATE db_olddatalog SET startTime=@p0, endTime=@p1 WHERE assetCode=@p2;", today.ToString(), InProgress, "1011");
            Suite.Execute("UPDATE db_olddatalog SET startTime=@p0, endTime=@p0 WHERE assetCode=@p1;", today.AddDays(-2).ToString("yyyy-MM-dd"), "2022");
            // Today's table is created by hand and given one of yesterday's readings, as the
            // stopped run would have left it.
            Suite.Execute("CREATE TABLE " + Table(today) + " (logID int NOT NULL AUTO_INCREMENT, logTime datetime NOT NULL, assetCode varchar(45), deviceTime datetime NOT NULL, latitude double, latitudePole char(1) DEFAULT 'N', longitude double, longitudePole char(1) DEFAULT 'E', speedKPH double, heading double, batteryLevel double, mileAge double NOT NULL DEFAULT '0', assetName varchar(32), displayName varchar(32), rawInputs varchar(45), PRIMARY KEY (logID));");
            Suite.Execute("INSERT INTO " + Table(today) + "(logTime, assetCode, deviceTime, assetName) VALUES(@p0, @p1, @p0, @p2);", yesterday.AddHours(8), "1011", "Truck 101");
            using (TrackingService service = new TrackingService(Suite.Account("DEMO-KEY-0001",
                Suite.Asset("1011", "Truck 101", yesterday.AddHours(8), yesterday.AddHours(18), today.AddHours(7)))))
            using (Worker worker = new Worker("fenriTra", service, display))
            {
                Suite.WaitFor(() => Reached(today), "the redone day");
                Assert.Contains("success1", worker.Log);
                // After the redo, today's table holds exactly yesterday's 8:00 and 18:00 readings.
                // The hand-inserted 8:00 row is not doubled, and 2022 adds nothing because the
                // service no longer lists it.
                Assert.Equal(new[] { yesterday.AddHours(8), yesterday.AddHours(18) }, Archived(today).Rows.Cast<DataRow>().Select(r => (DateTime)r["deviceTime"]));
            }
        }
    }
}
