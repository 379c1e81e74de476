/*
 * Reads and updates the asset, profile and old-data tables in MySQL through one shared
 * getconnection. Every method puts a fresh MySqlCommand in the shared cmd field, adds any
 * parameters, passes the SQL to getDBDatatable or getDBBool, and closes the connection in finally.
 * The readers swallow any exception and return an empty table, while the writers rethrow. Because
 * cmd, dt and flag are static, two calls must not run at the same time, or one would overwrite the
 * other's command.
 */
using System;
using System.Data;
using MySql.Data;
using MySql.Data.MySqlClient;
using connection;

namespace module1Panel
{
   public static class module1
    {
        
        /// <summary>
        /// One connection object serves every method, and each method closes it in finally whether
        /// or not its query succeeded.
        /// </summary>
        private static getconnection con = new getconnection();
       
        private static MySqlCommand cmd = null;
        private static DataSet ds = null;
        private static DataTable dt = null;
        private static int returnIntVal = 0;
        private static bool flag = false;
        //Select login User
        public static DataTable loginUser1()
        {
            try
            {
                // A new command per call starts with no parameters, so values bound by an earlier
                // call cannot reach this query.
                cmd = new MySqlCommand();
                
                // Only rows with status 'Active' come back, and the password column is among the
                // fields returned.
                dt = con.getDBDatatable("SELECT p.profileID,p.userName,p.password,p.host_Name,p.apiKey,p.lastlogindate,p.currentdate ,p.dataSync FROM db_profileaccount p where p.status='Active';", cmd);
                return dt;
            }
            catch
            {
                // The fallback table has no columns as well as no rows, so a caller must check
                // Rows.Count before reading any field by name.
                return new DataTable();
            }
            finally
            {
                con.closeConnection();
            }
        }

        public static DataTable SelectAllAssets()
        {

            try
            {
                cmd = new MySqlCommand();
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

        public static DataTable SelectAlloldAssets()
        {

            try
            {
                cmd = new MySqlCommand();
                // The whole of db_olddatalog is read with no filter, and the updates below find
                // its rows by assetCode.
                dt = con.getDBDatatable("SELECT assetCode,deviceTime,startTime,endTime,assetName FROM db_olddatalog;", cmd);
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

        public static bool update_olddatalog(string assetCode,DateTime deviceTime,string startTime,string endTime)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode ;
                // deviceTime is bound as a DateTime here, while the four-string update_olddatalog2
                // sends it as text.
                cmd.Parameters.Add("@deviceTime", MySqlDbType.DateTime).Value = deviceTime;
                cmd.Parameters.Add("@startTime", MySqlDbType.VarChar, 100).Value = startTime;
                cmd.Parameters.Add("@endTime", MySqlDbType.VarChar, 100).Value = endTime;
                // assetCode is both set and matched, so the code itself never changes. Every row
                // with that code gets the new times, and nothing is inserted when no row matches.
                flag = con.getDBBool("update db_olddatalog set assetCode=@assetCode, deviceTime=@deviceTime,startTime=@startTime,endTime=@endTime where assetCode=@assetCode;", cmd);
                return flag;
            }
            catch (Exception ex)
            {
                // The finally block still runs before the exception leaves the method, so the
                // connection is closed before the caller sees it.
                throw ex;
            }
            finally
            {
                con.closeConnection();
            }
        }

        public static bool update_olddatalog1(string assetCode, string endTime)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@endTime", MySqlDbType.VarChar, 100).Value = endTime;
                // Only endTime changes; startTime and deviceTime keep their stored values.
                flag = con.getDBBool("update db_olddatalog set endTime=@endTime where assetCode=@assetCode;", cmd);
                return flag;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                con.closeConnection();
            }
        }

        public static bool update_olddatalog2(string assetCode, string startTime, string endTime)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@startTime", MySqlDbType.VarChar, 100).Value = startTime;
                cmd.Parameters.Add("@endTime", MySqlDbType.VarChar, 100).Value = endTime;
                // This overload leaves deviceTime untouched, while the overload below, which takes
                // one more string, writes deviceTime as well.
                flag = con.getDBBool("update db_olddatalog set startTime=@startTime,endTime=@endTime where assetCode=@assetCode;", cmd);
                return flag;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                con.closeConnection();
            }
        }

        public static bool update_olddatalog2(string assetCode, string deviceTime, string startTime, string endTime)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@deviceTime", MySqlDbType.VarChar, 100).Value = deviceTime;
                cmd.Parameters.Add("@startTime", MySqlDbType.VarChar, 100).Value = startTime;
                cmd.Parameters.Add("@endTime", MySqlDbType.VarChar, 100).Value = endTime;
                flag = con.getDBBool("update db_olddatalog set deviceTime=@deviceTime,startTime=@startTime,endTime=@endTime where assetCode=@assetCode;", cmd);
                return flag;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                con.closeConnection();
            }
        }
    }
}
