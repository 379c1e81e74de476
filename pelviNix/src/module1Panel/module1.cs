/*
 * Wraps each MySQL statement the program needs in its own static method. These cover reading
 * active profiles, the asset list and the newest event row for an asset; updating device settings,
 * asset names, and the current-log and old-log rows; and appending to the event log. Every method
 * puts a fresh command in the shared cmd field, binds its values as typed parameters, runs the SQL
 * through the shared getconnection and closes it in finally. Readers turn any exception into an
 * empty table and writers rethrow, so a failed read is silent but a failed write is not. Every
 * writer returns whatever getDBBool reports.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;
using connection;

namespace module1Panel
{
    /// <summary>
    /// Static query helpers that share one connection and one command field, so calls from more
    /// than one thread would overwrite each other's command.
    /// </summary>
    public static class module1
    {
        /// <summary>
        /// Replaced at the start of every method and never carried from one call to the next.
        /// </summary>
        private static MySqlCommand cmd;
        private static getconnection con = new getconnection();
        private static int returnIntVal = 0;
        /// <summary>
        /// Shared by every writer, it holds only the result of the latest call. Each method returns
        /// it straight away, before another call on the same thread can change it.
        /// </summary>
        private static bool flag = false;
        private static DataSet ds;
        private static DataTable dt;

        public static DataTable loginUser1()
        {
            try
            {
                // A fresh command per call starts with an empty parameter list, so values bound by
                // an earlier call cannot leak into this query.
                cmd = new MySqlCommand();
                // Only profiles with status 'Active' are returned; there may be zero, one or
                // several.
                dt = con.getDBDatatable("SELECT p.profileID,p.userName,p.password,p.host_Name,p.apiKey,p.lastlogindate,p.currentdate ,p.dataSync FROM db_profileaccount p where p.status='Active';", cmd);
                return dt;
            }
            catch
            {
                // The fallback table has no columns, so reading a field by name would fail.
                // Checking Rows.Count first avoids that, because the count is zero.
                return new DataTable();
            }
            finally
            {
                // Closing in finally returns the shared connection to Closed, which the next
                // helper's openConnection needs in order to run at all.
                con.closeConnection();
            }
        }

        /// <summary>
        /// Writes settings only to the accountdevice row with this code. The three integers are
        /// stored as given, with no range check.
        /// </summary>
        public static bool updateAccountDevice(string assetCode, int pollTime, int minTimeToStoppage, int minTimeToUnreachable, string assetName)
        {

            try
            {
                cmd = new MySqlCommand();

                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@pollTime", MySqlDbType.Int32).Value = pollTime;
                // Parameters are matched by name, so adding minTimeToUnreachable before
                // minTimeToStoppage, against the signature order, does not swap their values.
                cmd.Parameters.Add("@minTimeToUnreachable", MySqlDbType.Int32).Value = minTimeToUnreachable;
                cmd.Parameters.Add("@minTimeToStoppage", MySqlDbType.Int32).Value = minTimeToStoppage;
                cmd.Parameters.Add("@assetName", MySqlDbType.VarChar, 100).Value = assetName;
                // Matched on the code alone, so a second device that shares the name keeps its own row.
                flag = con.getDBBool("update  accountdevice set assetCode=@assetCode,pollTime=@pollTime,minTimeToStoppage=@minTimeToStoppage,minTimeToUnreachable=@minTimeToUnreachable,assetName=@assetName where assetCode=@assetCode;", cmd);
                return flag;
            }
            catch (Exception e)
            {
                // The finally block runs before the exception leaves the method, so the connection
                // is closed on this path as well.
                throw e;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Returns an empty table when the query fails.
        /// </summary>
        public static DataTable SelectAllAssets()
        {
            try
            {
                cmd = new MySqlCommand();
                // Every asset row is returned, whatever its status column holds.
                dt = con.getDBDatatable("SELECT assetID,assetName,assetCode,description,assetType,status FROM db_accountasset;", cmd);
                return dt;
            }
            catch
            {
                return new DataTable();
            }
            finally
            {
                con.closeConnection();
            }
        }

        public static bool updateAsset(string assetName, string assetCode)
        {

            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetName", MySqlDbType.VarChar, 100).Value = assetName;
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                // The row is found by its code, so only its name can change.
                flag = con.getDBBool("update db_accountasset set assetName=@assetName,assetCode=@assetCode where assetCode=@assetCode;", cmd);
                return flag;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Rewrites the db_currentlog row for one asset. If no row carries that code, nothing is
        /// written and no row is added.
        /// </summary>
        public static bool update_currentlog(string assetCode, string deviceTime, string updatelogTime, string assetName)
        {

            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                // deviceTime is declared with size 45, while the other text parameters use 100.
                cmd.Parameters.Add("@deviceTime", MySqlDbType.VarChar, 45).Value = deviceTime;
                cmd.Parameters.Add("@updatelogTime", MySqlDbType.VarChar, 100).Value = updatelogTime;
                cmd.Parameters.Add("@assetName", MySqlDbType.VarChar, 100).Value = assetName;
                // deviceTime and updatelogTime are bound as text, unlike the DateTime columns in
                // the event log, so the caller's string format is stored as given.
                flag = con.getDBBool("update db_currentlog set assetCode=@assetCode, deviceTime=@deviceTime,updatelogTime=@updatelogTime,assetName=@assetName where assetCode=@assetCode;", cmd);
                return flag;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Overwrites the current-position row of one asset. Unlike insertlog_deviceeventlog, it
        /// takes no displayName argument.
        /// </summary>
        public static bool updatelog_devicecurrenteventlog(DateTime logTime, string assetCode, DateTime deviceTime, double latitude, double longitude, double speedKPH, double heading, double batteryLevel, double mileAge, DateTime lastUpdatedAt, string rawInputs)
        {

            try
            {
                cmd = new MySqlCommand();
                // The DateTime arguments are bound exactly as passed, with no time-zone conversion
                // in this method.
                cmd.Parameters.Add("@logTime", MySqlDbType.DateTime).Value = logTime;
                // assetCode is bound but appears only in the WHERE clause, so it selects the row
                // and is never rewritten.
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@deviceTime", MySqlDbType.DateTime).Value = deviceTime;
                cmd.Parameters.Add("@latitude", MySqlDbType.Double).Value = latitude;
                cmd.Parameters.Add("@longitude", MySqlDbType.Double).Value = longitude;
                cmd.Parameters.Add("@speedKPH", MySqlDbType.Double).Value = speedKPH;
                cmd.Parameters.Add("@heading", MySqlDbType.Double).Value = heading;
                cmd.Parameters.Add("@batteryLevel", MySqlDbType.Double).Value = batteryLevel;
                cmd.Parameters.Add("@mileAge", MySqlDbType.Double).Value = mileAge;
                cmd.Parameters.Add("@lastUpdatedAt", MySqlDbType.DateTime).Value = lastUpdatedAt;
                cmd.Parameters.Add("@rawInputs", MySqlDbType.VarChar, 100).Value = rawInputs;
                // Updates only rows that already exist for this assetCode and never inserts, so an
                // asset without a row is silently left out.
                flag = con.getDBBool("update log_devicecurrenteventlog set logTime=@logTime,deviceTime=@deviceTime,latitude=@latitude,longitude=@longitude,speedKPH=@speedKPH,heading=@heading,batteryLevel=@batteryLevel,mileAge=@mileAge, lastUpdatedAt=@lastUpdatedAt ,rawInputs=@rawInputs where assetCode=@assetCode;", cmd);
                return flag;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Appends one reading to log_deviceeventlog. The column list and the VALUES list name the
        /// same twelve fields in the same order, so adding a field means extending both lists and
        /// binding a parameter for it.
        /// </summary>
        public static bool insertlog_deviceeventlog(DateTime logTime, string assetCode, DateTime deviceTime, double latitude, double longitude, double speedKPH, double heading, double batteryLevel, double mileAge, string displayName, DateTime lastUpdatedAt, string rawInputs)
        {

            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@logTime", MySqlDbType.DateTime).Value = logTime;
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@deviceTime", MySqlDbType.DateTime).Value = deviceTime;
                cmd.Parameters.Add("@latitude", MySqlDbType.Double).Value = latitude;
                cmd.Parameters.Add("@longitude", MySqlDbType.Double).Value = longitude;
                cmd.Parameters.Add("@speedKPH", MySqlDbType.Double).Value = speedKPH;
                cmd.Parameters.Add("@heading", MySqlDbType.Double).Value = heading;
                cmd.Parameters.Add("@batteryLevel", MySqlDbType.Double).Value = batteryLevel;
                cmd.Parameters.Add("@mileAge", MySqlDbType.Double).Value = mileAge;
                // displayName is declared with size 50, half the size used for the other text
                // fields.
                cmd.Parameters.Add("@displayName", MySqlDbType.VarChar, 50).Value = displayName;
                cmd.Parameters.Add("@lastUpdatedAt", MySqlDbType.DateTime).Value = lastUpdatedAt;
                cmd.Parameters.Add("@rawInputs", MySqlDbType.VarChar, 100).Value = rawInputs;
                // Every call adds a new row, even for a duplicate reading, so de-duplication is
                // the caller's job.
                flag = con.getDBBool("insert into  log_deviceeventlog(logTime,assetCode,deviceTime,latitude,longitude,speedKPH,heading,batteryLevel,mileAge,displayName ,lastUpdatedAt,rawInputs) values(@logTime,@assetCode,@deviceTime,@latitude,@longitude,@speedKPH,@heading,@batteryLevel,@mileAge,@displayName, @lastUpdatedAt,@rawInputs);", cmd);
                return flag;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Reads back the newest stored reading for one asset, the counterpart of
        /// insertlog_deviceeventlog.
        /// </summary>
        public static DataTable Selectdeviceeventlog(string assetCode)
        {
            try
            {
                cmd = new MySqlCommand();
                // latitudePole and longitudePole are selected here, although
                // insertlog_deviceeventlog never writes them.
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                // Returns at most one row, the one with the highest logID for this asset, which
                // may not be the latest deviceTime.
                dt = con.getDBDatatable("SELECT logID,logTime,assetCode,deviceTime,latitude,latitudePole,longitude,longitudePole,speedKPH,heading,batteryLevel,mileAge,displayName ,lastUpdatedAt,rawInputs FROM log_deviceeventlog where assetCode=@assetCode order by logID DESC LIMIT 1;", cmd);
                return dt;
            }
            catch
            {
                // An asset with no readings and a failed query both end with zero rows, so callers
                // cannot tell them apart by Rows.Count.
                return new DataTable();
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Renames an asset in db_olddatalog. Every row with that code gets the new name, and a
        /// code with no row there changes nothing.
        /// </summary>
        public static bool update_olddatalog(string assetCode, string assetName)
        {

            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@assetName", MySqlDbType.VarChar, 100).Value = assetName;
                // Uses the same code match as updateAsset, so only the name can change.
                flag = con.getDBBool("update db_olddatalog set assetCode=@assetCode, assetName=@assetName where assetCode=@assetCode;", cmd);
                return flag;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                con.closeConnection();
            }
        }
    }
}
