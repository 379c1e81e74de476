/*
 * Integration tests for the module1, getData and getconnection data layer, run against syvonix4
 * rebuilt before every test. Most facts insert rows through Suite and compare what the module's
 * query methods return; the account-setup fact instead empties every table, serves an account
 * through TrackingService and replays the whole setup sequence: key check, profile, assets, then
 * current and event readings. Event writes one device event with fixed position values, so only
 * the asset, time and rawInputs differ between rows. Reports are given windows that leave out rows
 * of other assets, other days or later hours, so each assertion also checks the filtering.
 */
using System;
using System.Data;
using System.Linq;
using getDataPanel;
using module1Panel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace syvonix.Tests
{
    /// <summary>
    /// syvonix's data layer (module1, getData, getconnection), grouped by the screen whose job rests
    /// on it, against a fresh syvonix4 from stubs/syvonix4.sql.
    /// </summary>
    public class SyvonixDataTests
    {
        /// <summary>
        /// xUnit builds a new instance for every fact, so each test gets its own module1.
        /// </summary>
        private readonly module1 module = new module1();

        /// <summary>
        /// Runs before every fact, so each starts from the script's schema and sample rows.
        /// </summary>
        public SyvonixDataTests()
        {
            Suite.FreshDatabase();
        }

        private static string[] Codes(DataTable table)
        {
            // Sorted by code so the assertions do not depend on the order the query returns rows
            // in.
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r["assetCode"])).OrderBy(c => c).ToArray();
        }

        private static void Event(string assetCode, DateTime deviceTime, string rawInputs = "10000000")
        {
            // @p1 (the device time) fills logTime, deviceTime and lastUpdatedAt; @p3, 1.5, fills
            // every numeric column; @p4 gives an empty displayName.
            Suite.Execute("INSERT INTO log_deviceeventlog(logTime,assetCode,deviceTime,latitude,longitude,speedKPH,heading,batteryLevel,mileAge,displayName,lastUpdatedAt,rawInputs) VALUES(@p1,@p0,@p1,@p3,@p3,@p3,@p3,@p3,@p3,@p4,@p1,@p2);", assetCode, deviceTime, rawInputs, 1.5, "");
        }

        /// <summary>superLogin's steps: validate the key, store the profile, the assets and their readings.</summary>
        [Fact]
        public void Account_setup_stores_the_account_its_assets_and_their_current_readings()
        {
            // Every table is emptied so the profile, assets and readings checked at the end come
            // only from the steps below, not from the sample rows.
            foreach (string table in Suite.Column("SHOW TABLES;"))
                Suite.Execute("DELETE FROM " + table + ";");
            // Readings fall at 06:00 today; asset 1011 also gets one at 05:00, asset 2022 only the
            // 06:00 one.
            DateTime reading = Suite.Today.AddHours(6);
            // A password with form characters, and a current-log row of another device that shares a name.
            JObject account = Suite.Account("DEMO-KEY-0001",
                Suite.Asset("1011", "Truck 101", reading.AddHours(-1), reading), Suite.Asset("2022", "Van 202", reading));
            // The service's account and globalClass.password1 carry the same password with &, +
            // and =, characters that form encoding treats as separators.
            account["accounts"][0]["passCode"] = "demo&1+2=3";
            // Asset 5055 shares the name "Truck 101" with 1011; the last assertion checks that its
            // "New" row is left untouched.
            Suite.Execute("INSERT INTO db_currentlog(assetCode,deviceTime,updatelogTime,assetName) VALUES(@p0,@p1,@p1,@p2);", "5055", "New", "Truck 101");
            using (TrackingService service = new TrackingService(account))
            {
                globalClass.apiUrl = service.Url;
                globalClass.userName = "demo";
                globalClass.password1 = "demo&1+2=3";
                globalClass.hostName = "DEMO-PC";
                globalClass.apiKey = "DEMO-KEY-0001";
                getData gdata = new getData();

                // The JSON answer's success field has to be the string "1002".
                Assert.Equal("1002", (string)JObject.Parse(gdata.check_valid_key())["success"]);
                Assert.True(module.insertprofileAccount("demo", "demo&1+2=3", "DEMO-PC", "DEMO-KEY-0001", reading, reading));
                // For each asset the service lists, the same per-asset rows are created that the
                // real setup creates.
                foreach (JObject asset in (JArray)JObject.Parse(gdata.Get_All_asset())["data"])
                {
                    string code = (string)asset["assetCode"], name = (string)asset["assetName"];
                    Assert.True(module.insertAsset(name, code));
                    module.insertAccountDevice(code, 10, 300, 1800, name);
                    module.insert_currentlog(code, "New", "New", name);
                    module.insert_olddatalog(code, "1000-01-01 00:00:00", reading.ToString("yyyy-MM-dd"), reading.ToString("yyyy-MM-dd"), name);
                }
                // The answer is keyed by asset code, each key holding an array of that asset's
                // readings.
                JObject live = JObject.Parse(gdata.Get_Devicecurrenteventlog());
                foreach (DataRow asset in module.SelectAllAssets().Rows)
                {
                    string code = (string)asset["assetCode"];
                    foreach (JObject obj in (JArray)live[code])
                    {
                        DateTime time = Convert.ToDateTime((string)obj["deviceTime"]);
                        // The service sends every field as a string, so each number is converted
                        // before it is stored.
                        Assert.True(module.insertlog_devicecurrenteventlog(time, code, time, Convert.ToDouble((string)obj["latitude"]), Convert.ToDouble((string)obj["longitude"]), Convert.ToDouble((string)obj["speedKPH"]), Convert.ToDouble((string)obj["heading"]), Convert.ToDouble((string)obj["batteryLevel"]), Convert.ToDouble((string)obj["mileAge"]), DateTime.Now, (string)obj["rawInputs"]));
                        module.update_currentlog(code, (string)obj["deviceTime"], DateTime.Now.ToString(), (string)asset["assetName"]);
                        module.insertlog_deviceeventlog(time, code, time, Convert.ToDouble((string)obj["latitude"]), Convert.ToDouble((string)obj["longitude"]), Convert.ToDouble((string)obj["speedKPH"]), Convert.ToDouble((string)obj["heading"]), Convert.ToDouble((string)obj["batteryLevel"]), Convert.ToDouble((string)obj["mileAge"]), "", DateTime.Now, (string)obj["rawInputs"]);
                    }
                }
            }

            // Single also asserts that exactly one profile row was stored.
            DataRow profile = module.loginUser1().Rows.Cast<DataRow>().Single();
            Assert.Equal("DEMO-KEY-0001", profile["apiKey"]);
            Assert.Equal("DEMO-PC", profile["host_Name"]);
            DataTable devices = module.selectDeviceList();
            Assert.Equal(new[] { "1011", "2022" }, Codes(devices));
            // Both assets show the 06:00 reading, so for 1011 the current reading is the later of
            // the two.
            Assert.All(devices.Rows.Cast<DataRow>(), r => Assert.Equal(reading, (DateTime)r["deviceTime"]));
            // Each asset ends with exactly one event-log row, although two readings were given for
            // 1011.
            Assert.Equal(new[] { "1", "1" }, Suite.Column("SELECT count(*) FROM log_deviceeventlog GROUP BY assetCode;"));
            // db_currentlog keeps deviceTime as text in "yyyy-MM-dd HH:mm:ss" form.
            Assert.Equal(reading.ToString("yyyy-MM-dd HH:mm:ss"), Suite.Column("SELECT deviceTime FROM db_currentlog WHERE assetCode=@p0;", "1011").Single());
            Assert.Equal("New", Suite.Column("SELECT deviceTime FROM db_currentlog WHERE assetCode=@p0;", "5055").Single());
        }

        [Fact]
        public void Login_finds_the_active_profile_by_its_credentials_and_records_the_date()
        {
            // The credentials are those of the sample profile in stubs/syvonix4.sql.
            Assert.Equal("DEMO-KEY-0001", module.loginUser("demo", "demo123").Rows[0]["apiKey"]);
            Assert.Empty(module.loginUser("demo", "wrong").Rows);

            DateTime login = Suite.Today.AddHours(10);
            Assert.True(module.updateLogindetail(login, "demo", "demo123"));
            // With a wrong password the date a day later must not be written, which the next
            // assertion checks.
            module.updateLogindetail(login.AddDays(1), "demo", "wrong");
            Assert.Equal(login, (DateTime)module.loginUser1().Rows[0]["lastlogindate"]);

            // Marking every profile INACTIVE makes correct credentials find nothing.
            Suite.Execute("UPDATE db_profileaccount SET status=@p0;", "INACTIVE");
            Assert.Empty(module.loginUser("demo", "demo123").Rows);
        }

        [Fact]
        public void Dashboard_and_current_status_join_each_asset_to_its_current_reading()
        {
            // BUS303 is active but has no current reading; CAR404 is inactive but has one, added
            // next.
            Suite.Execute("INSERT INTO db_accountasset(assetName,assetCode,status) VALUES(@p0,@p1,@p2),(@p3,@p4,@p5);", "Bus 303", "BUS303", "ACTIVE", "Car 404", "CAR404", "INACTIVE");
            Suite.Execute("INSERT INTO log_devicecurrenteventlog(logTime,assetCode,deviceTime,latitude,longitude,speedKPH,heading,batteryLevel,mileAge,lastUpdatedAt,rawInputs) VALUES(@p0,@p1,@p0,@p2,@p2,@p2,@p2,@p2,@p2,@p0,@p3);", Suite.Today, "CAR404", 1.5, "10000000");
            // Moving 1011's reading ten minutes back makes its lastActivitySeconds about 600.
            Suite.Execute("UPDATE log_devicecurrenteventlog SET deviceTime=@p0 WHERE assetCode=@p1;", DateTime.Now.AddMinutes(-10), "1011");

            // Every asset that has a current reading, whatever its status; BUS303 has none.
            DataTable devices = module.selectDeviceList();
            // CAR404 appears despite being inactive and BUS303 is missing, so the list follows
            // current readings rather than asset status.
            Assert.Equal(new[] { "1011", "2022", "CAR404" }, Codes(devices));
            Assert.Equal("Van 202", devices.Rows.Cast<DataRow>().Single(r => (string)r["assetCode"] == "2022")["assetName"]);

            // Current status takes the active ones only, with the seconds since their last reading.
            DataTable status = module.selectGetCurrentStatus(2);
            Assert.Equal(new[] { "1011", "2022" }, Codes(status));
            double seconds = Convert.ToDouble(status.Rows.Cast<DataRow>().Single(r => (string)r["assetCode"] == "1011")["lastActivitySeconds"]);
            // The range allows for the clock moving between the UPDATE and the query.
            Assert.InRange(seconds, 590, 660);
        }

        [Fact]
        public void Stoppage_report_returns_the_window_in_time_order_with_the_stoppage_time()
        {
            // Events are inserted out of time order; the 12:00 one lies outside the 08:00 to 11:00
            // window and 2022's belongs to another asset.
            DateTime day = Suite.Today.AddDays(-1);
            Event("1011", day.AddHours(10));
            Event("1011", day.AddHours(9));
            Event("1011", day.AddHours(12));
            Event("2022", day.AddHours(9.5));

            DataTable report = module.GetStoppageReport("1011", day.ToString("yyyy-MM-dd") + " 08:00:00", day.ToString("yyyy-MM-dd") + " 11:00:00");
            Assert.Equal(new[] { day.AddHours(9), day.AddHours(10) }, report.Rows.Cast<DataRow>().Select(r => (DateTime)r["deviceTime"]));
            // 300 and "Truck 101" come from the sample rows of asset 1011, not from the events
            // inserted here.
            Assert.All(report.Rows.Cast<DataRow>(), r => Assert.Equal(300, Convert.ToInt32(r["minTimeToStoppage"])));
            Assert.Equal("Truck 101", report.Rows[0]["assetName"]);
        }

        [Fact]
        public void Trip_report_returns_each_reading_of_the_window_in_time_order()
        {
            DateTime day = Suite.Today.AddDays(-1);
            Event("1011", day.AddHours(10));
            Event("1011", day.AddHours(9));
            Event("2022", day.AddHours(9.5));
            Event("1011", day.AddHours(12));
            string from = day.ToString("yyyy-MM-dd") + " 08:00:00", to = day.ToString("yyyy-MM-dd") + " 11:00:00";

            // The "to" time is passed before "from"; rows of every asset come back in time order,
            // 1011 at 09:00, 2022 at 09:30 and 1011 at 10:00, with 12:00 left out.
            Assert.Equal(new[] { "1011", "2022", "1011" }, module.GetTripReportsByDate(0, to, from).Rows.Cast<DataRow>().Select(r => (string)r["assetCode"]));
            Assert.Equal(new[] { day.AddHours(9), day.AddHours(10) }, module.GetTripReportsByDatebyDeviceID(0, "1011", to, from).Rows.Cast<DataRow>().Select(r => (DateTime)r["deviceTime"]));
        }

        [Fact]
        public void Battery_AC_and_ignition_reports_each_read_their_own_input_flag()
        {
            DateTime day = Suite.Today.AddDays(-1);
            // Only the first three rawInputs characters vary; the expected rows are those with
            // '1', '0' and '1' in the first, second and third character, so the 12:00 row matches
            // none.
            Event("1011", day.AddHours(8), "1xx00000");
            Event("1011", day.AddHours(9), "x0x00000");
            Event("1011", day.AddHours(10), "xx100000");
            Event("1011", day.AddHours(11), "10100000");
            Event("1011", day.AddHours(12), "xxx00000");
            // The previous day's row and asset 2022's row match every flag, so they test the date
            // and asset filters.
            Event("1011", day.AddDays(-1).AddHours(8), "11100000");
            Event("2022", day.AddHours(8), "11100000");
            string date = day.ToString("yyyy-MM-dd");

            // Hours since midnight of the day, sorted, so row order does not matter; a row at
            // 11:00 gives 11.0.
            Func<DataTable, double[]> hours = t => t.Rows.Cast<DataRow>().Select(r => ((DateTime)r["deviceTime"] - day).TotalHours).OrderBy(h => h).ToArray();
            Assert.Equal(new[] { 8.0, 11.0 }, hours(module.GetBatteryReportbyDate("1011", date)));
            Assert.Equal(new[] { 9.0, 11.0 }, hours(module.GetACReportbyDate("1011", date)));
            Assert.Equal(new[] { 10.0, 11.0 }, hours(module.GetIgnReportbyDate("1011", date)));
        }

        [Fact]
        public void Assets_lists_the_active_assets_only()
        {
            Suite.Execute("INSERT INTO db_accountasset(assetName,assetCode,status) VALUES(@p0,@p1,@p2);", "Car 404", "CAR404", "INACTIVE");
            // CAR404 is inactive, so only the two sample assets are listed.
            Assert.Equal(new[] { "1011", "2022" }, Codes(module.selectAsset(0)));
            // getDBInteger counts all three rows, the inactive one included.
            Assert.Equal(3, new connection.getconnection().getDBInteger("SELECT count(*) FROM db_accountasset;", new MySql.Data.MySqlClient.MySqlCommand()));
        }
    }
}
