/*
 * Runs pelviNix against a fresh copy of the sample database and a TrackingService that answers for
 * one account key, then asserts on tables once an awaited row or log line appears. The first test
 * seeds extra assets and devices, starts the worker under a German locale, and checks new
 * readings, skipped duplicates, copied names and number parsing. The second test compares
 * Suite.Snapshot before and after two runs that must write nothing: one with a key the service
 * refuses, one with every profile inactive.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace syvonix.Tests
{
    /// <summary>pelviNix, the built program, syncing the account of the sample database.</summary>
    [Collection("workers")]
    public class PelviNixTests
    {
        private readonly Display display;

        public PelviNixTests(Display display)
        {
            this.display = display;
        }

        // The sample database stores one reading of each asset, taken at this time.
        private static readonly DateTime Stored = new DateTime(2026, 12, 1, 8, 15, 0);

        [Fact]
        public void Sync_adds_new_readings_and_skips_one_at_the_stored_time()
        {
            Suite.FreshDatabase();
            // fresh is today at 9:30, a time the sample database does not hold. Readings at fresh
            // are therefore new, while readings at Stored match rows already there.
            DateTime fresh = Suite.Today.AddHours(9).AddMinutes(30);
            // A password with form characters; a stored asset the service does not answer for
            // (4044), then a new one with no event-log row yet (3033); a second device named like 1011.
            Suite.Execute("UPDATE db_profileaccount SET password=@p0;", "demo&1+2=3");
            // @p2 is reused, so both new assets get the status ACTIVE.
            Suite.Execute("INSERT INTO db_accountasset(assetName,assetCode,status) VALUES(@p0,@p1,@p2),(@p3,@p4,@p2);", "Car 404", "4044", "ACTIVE", "Bus 303", "3033");
            Suite.Execute("INSERT INTO accountdevice(assetCode,pollTime,minTimeToStoppage,minTimeToUnreachable,status,assetName) VALUES(@p0,10,300,1800,@p1,@p2);", "5055", "Active", "Truck 101 renamed");
            JObject account = Suite.Account("DEMO-KEY-0001",
                Suite.Asset("1011", "Truck 101 renamed", Stored.AddHours(-2), Stored),
                Suite.Asset("2022", "Van 202", Stored, fresh),
                Suite.Asset("3033", "Bus 303", fresh));
            account["accounts"][0]["passCode"] = "demo&1+2=3";
            // The worker runs under de_DE.UTF-8, a culture whose decimal separator is a comma; the
            // latitude check below depends on that.
            using (TrackingService service = new TrackingService(account))
            using (Worker worker = new Worker("pelviNix", service, display, "de_DE.UTF-8"))
            {
                // The wait keys on 3033, the asset that had no event-log row, so its single row
                // shows the new asset was handled.
                Suite.WaitFor(() => Suite.Query("SELECT * FROM log_deviceeventlog WHERE assetCode=@p0;", "3033").Rows.Count == 1, "the new asset's reading");

                // 2022 ends with exactly two rows in logID order: the stored one and fresh. Its
                // reading at Stored is not inserted a second time.
                Assert.Equal(new[] { Stored, fresh }, Suite.Query("SELECT deviceTime FROM log_deviceeventlog WHERE assetCode=@p0 ORDER BY logID;", "2022")
                    .Rows.Cast<System.Data.DataRow>().Select(r => (DateTime)r[0]));
                // 1011 keeps only its stored row, so neither the reading two hours before Stored
                // nor the one at Stored is added.
                Assert.Single(Suite.Column("SELECT logID FROM log_deviceeventlog WHERE assetCode=@p0;", "1011"));
                // Both current tables hold 2022's latest reading, fresh.
                Assert.Equal(fresh, (DateTime)Suite.Query("SELECT deviceTime FROM log_devicecurrenteventlog WHERE assetCode=@p0;", "2022").Rows[0][0]);
                Assert.Equal(fresh, Convert.ToDateTime(Suite.Column("SELECT deviceTime FROM db_currentlog WHERE assetCode=@p0;", "2022").Single()));
                // The service's name for an asset is copied to each table that holds it.
                foreach (string table in new[] { "db_accountasset", "accountdevice", "db_currentlog", "db_olddatalog" })
                    Assert.Equal("Truck 101 renamed", Suite.Column("SELECT assetName FROM " + table + " WHERE assetCode=@p0;", "1011").Single());
                // Read as the service writes them, whatever the machine's culture.
                Assert.Equal(30.72, (double)Suite.Query("SELECT latitude FROM log_deviceeventlog WHERE assetCode=@p0 ORDER BY logID DESC LIMIT 1;", "2022").Rows[0][0]);
                // 5055 keeps the name it was inserted with, which equals 1011's new name.
                Assert.Equal("Truck 101 renamed", Suite.Column("SELECT assetName FROM accountdevice WHERE assetCode=@p0;", "5055").Single());
                Assert.Equal(3, worker.Log.Count(line => line == "success3"));
            }
        }

        [Fact]
        public void Nothing_is_written_when_the_key_is_refused_or_no_profile_is_active()
        {
            Suite.FreshDatabase();
            string before = Suite.Snapshot();
            using (TrackingService service = new TrackingService(Suite.Account("ANOTHER-KEY", Suite.Asset("1011", "Truck 101", Suite.Today))))
            using (Worker worker = new Worker("pelviNix", service, display))
            {
                // Answered records the service's replies. The wait ends once validatehost has been
                // answered with 1003 for the wrong key.
                Suite.WaitFor(() => service.Answered.Contains("validatehost 1003"), "the refused key");
                // The two-second pause lets the worker write anything it would after the refusal
                // before the snapshots are compared.
                System.Threading.Thread.Sleep(2000);
                Assert.Equal(before, Suite.Snapshot());
                Assert.DoesNotContain("success1", worker.Log);
            }

            // With a matching key but every profile set INACTIVE, the worker must again leave the
            // database as it was.
            Suite.Execute("UPDATE db_profileaccount SET status=@p0;", "INACTIVE");
            before = Suite.Snapshot();
            using (TrackingService service = new TrackingService(Suite.Account("DEMO-KEY-0001", Suite.Asset("1011", "Truck 101", Suite.Today))))
            using (Worker worker = new Worker("pelviNix", service, display))
            {
                Suite.WaitFor(() => worker.Log.Contains("success"), "the worker to read the profile");
                System.Threading.Thread.Sleep(2000);
                Assert.Equal(before, Suite.Snapshot());
                // Every line the service answered contains listening, so no other request reached
                // it.
                Assert.DoesNotContain(service.Answered, line => !line.Contains("listening"));
            }
        }
    }
}
