/*
 * Wraps every database read and write the program makes against MySQL. Each method builds a fresh
 * MySqlCommand with typed parameters and passes SQL text plus that command to the shared con
 * helper. Reads go through getDBDatatable and writes through getDBBool. closeConnection always
 * runs in finally, so no call leaves the connection open for the next. Readers catch every
 * exception and return a table, while writers pass exceptions on to the caller. The tables cover
 * login profiles, assets and their device settings, the latest reading per asset, the event
 * history used by the reports, and two bookkeeping tables keyed by asset code.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using System.Data;
using System.Windows;

namespace module1Panel
{
    public class module1
    {
        /// <summary>
        /// One helper instance serves every method of this object, so each method closes it in
        /// finally before returning.
        /// </summary>
        connection.getconnection con = new connection.getconnection();
        /// <summary>
        /// cmd, dt and flag are shared by all methods and replaced on every call, so calls on one
        /// instance must not overlap, for example from two threads.
        /// </summary>
        private MySqlCommand cmd;
        DataSet ds;
        DataTable dt;
        int returnIntVal = 0;
        bool flag = false;

        /// <summary>
        /// Walks from the user through its client account to the parent account. A row comes back
        /// only when email, passCode and webURL all match and both the user and the client account
        /// have status ACTIVE.
        /// </summary>
        public DataTable loginSuperUser(string emailid, string password,string webURL)
        {
            try
            {

                cmd = new MySqlCommand();
                cmd.Parameters.Add("@email", MySqlDbType.VarChar, 100).Value = emailid;
                cmd.Parameters.Add("@passCode", MySqlDbType.VarChar, 100).Value = password;
                cmd.Parameters.Add("@webURL", MySqlDbType.VarChar, 100).Value = webURL;
                dt = con.getDBDatatable("select db_AccountUser.userID,db_accountparent.parentID,db_accountparent.webURL,db_AccountUser.email,db_AccountUser.accountID,db_AccountUser.firstName,db_AccountUser.lastName,db_AccountUser.passCode from db_AccountUser  " +
                    "inner join db_clientaccount on db_clientaccount.accountID=db_AccountUser.accountID " +
                    "inner join db_accountparent on db_accountparent.parentID=db_clientaccount.parentID " +
                    "where db_AccountUser.email=@email and db_AccountUser.passCode=@passCode and db_accountparent.webURL=@webURL and db_AccountUser.status='ACTIVE' and db_clientaccount.status='ACTIVE';", cmd);
                return dt;
            }
            catch
            {
                // A failure gives a new empty table rather than null, so a caller that tests
                // Rows.Count treats a database error as a failed login.
                return new DataTable();
            }
            finally
            {
                // Runs on success and on the caught failure alike, so the connection is released
                // before the table reaches the caller.
                con.closeConnection();
            }
        }

        /// <summary>
        /// Matches one profile by userName and password with status Active. The login window reads
        /// apiKey, userName, password, host_Name and profileID from row 0, so those column names
        /// must stay as they are.
        /// </summary>
        public DataTable loginUser(string emailid, string password)
        {
            try
            {

                cmd = new MySqlCommand();
                cmd.Parameters.Add("@email", MySqlDbType.VarChar, 100).Value = emailid;
                cmd.Parameters.Add("@passCode", MySqlDbType.VarChar, 100).Value = password;
                dt = con.getDBDatatable("SELECT db_profileaccount.profileID,db_profileaccount.userName,db_profileaccount.password,db_profileaccount.host_Name,db_profileaccount.apiKey,db_profileaccount.lastlogindate,db_profileaccount.currentdate ,db_profileaccount.dataSync FROM db_profileaccount where db_profileaccount.userName=@email and db_profileaccount.password=@passCode and db_profileaccount.status='Active';", cmd);
                return dt;
            }
            catch
            {
                // Like loginSuperUser, a failure returns an empty table, so the caller sees zero
                // rows and shows its wrong-details message.
                return new DataTable();
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Lists every Active profile without parameters. The login window only tests Rows.Count on
        /// it to choose between normal login and superLogin.
        /// </summary>
        public DataTable loginUser1()
        {
            try
            {

                cmd = new MySqlCommand();
                dt = con.getDBDatatable("SELECT p.profileID,p.userName,p.password,p.host_Name,p.apiKey,p.lastlogindate,p.currentdate ,p.dataSync FROM db_profileaccount p where p.status='Active';", cmd);
                return dt;
            }
            catch
            {
                // On failure this returns whatever dt already holds, so the result is the previous
                // call's table on this instance, or null if nothing has run yet. The other readers
                // below behave the same.
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Stamps lastlogindate on the profiles matching both userName and password with status
        /// Active. The login window calls it after a successful match with the current local time.
        /// </summary>
        public bool updateLogindetail(DateTime lastlogindate, string userName, string password)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@lastlogindate", MySqlDbType.DateTime).Value = lastlogindate;
                cmd.Parameters.Add("@userName", MySqlDbType.VarChar, 200).Value = userName;
                cmd.Parameters.Add("@password", MySqlDbType.VarChar, 200).Value = password;
                flag = con.getDBBool("update db_profileaccount set lastlogindate=@lastlogindate where db_profileaccount.userName=@userName and db_profileaccount.password=@password and db_profileaccount.status='Active';", cmd);
                return flag;
            }
            catch (Exception ex)
            {
                // The finally block closes the connection before the exception leaves this method.
                throw ex;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Returns the active parent accounts with their configuration columns, such as
        /// maximumAccounts and the SMS gateway settings.
        /// </summary>
        public DataTable selectParentAccount()
        {
            try
            {
                cmd = new MySqlCommand();
                dt = con.getDBDatatable("select parentID,parentName,parentCode,webURL,logoPath,email,maximumAccounts,httpSmsGatewayURL,httpSmsGatewayMethod,defaultLangID,lastUpdateTime,creationTime,status from db_AccountParent where status='ACTIVE';", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Returns the active user accounts, including passCode and the notification flags.
        /// </summary>
        public DataTable selectUserAccount()
        {
            try
            {
                cmd = new MySqlCommand();
                dt = con.getDBDatatable("select userID,accountID,roleID,email,passCode,firstName,lastName,mobile,smsNotifyEnabled,emailNotifyEnabled,passwdChangePeriod,lastLoginTime,lastUpdateTime,creationTime,status from db_AccountUser where status='ACTIVE';", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// The inner join keeps only assets that have a row in log_devicecurrenteventlog, so an
        /// asset with no reading yet is absent. Each asset appears once per current-event row.
        /// </summary>
        public DataTable selectDeviceList()
        {
            try
            {
                cmd = new MySqlCommand();
                dt = con.getDBDatatable("SELECT  log_devicecurrenteventlog.assetCode,db_accountasset.assetName,log_devicecurrenteventlog.deviceTime,log_devicecurrenteventlog.speedKPH,log_devicecurrenteventlog.longitude,log_devicecurrenteventlog.longitudePole,log_devicecurrenteventlog.latitude,log_devicecurrenteventlog.latitudePole,log_devicecurrenteventlog.batteryLevel,log_devicecurrenteventlog.heading,log_devicecurrenteventlog.mileAge,log_devicecurrenteventlog.logID,log_devicecurrenteventlog.rawInputs FROM db_accountasset inner join log_devicecurrenteventlog on log_devicecurrenteventlog.assetCode=db_accountasset.assetCode;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Reaches the current event through db_assetdevicesassociation, matched on both accountID
        /// and assetID. An asset must therefore be linked to the device in that table to be
        /// returned.
        /// </summary>
        public DataTable selectDeviceById(int deviceID)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@deviceID", MySqlDbType.Int32).Value = deviceID;
                dt = con.getDBDatatable("SELECT log_devicecurrenteventlog.deviceID,db_accountasset.assetName,log_devicecurrenteventlog.deviceTime,log_devicecurrenteventlog.speedKPH,log_devicecurrenteventlog.longitude,log_devicecurrenteventlog.longitudePole,log_devicecurrenteventlog.latitude,log_devicecurrenteventlog.latitudePole,log_devicecurrenteventlog.batteryLevel,log_devicecurrenteventlog.heading,log_devicecurrenteventlog.mileAge,log_devicecurrenteventlog.logID FROM db_accountasset inner join db_assetdevicesassociation on db_assetdevicesassociation.accountID=db_accountasset.accountID and db_assetdevicesassociation.assetID=db_accountasset.assetID inner join log_devicecurrenteventlog on log_devicecurrenteventlog.deviceID=db_assetdevicesassociation.deviceID where log_devicecurrenteventlog.deviceID=@deviceID;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Both bounds are strict, so readings exactly at fromDate or toDate are left out. The
        /// dates are bound as text, so callers must pass them in a form MySQL compares correctly
        /// with deviceTime. Rows come oldest first.
        /// </summary>
        public DataTable selectDeviceByDate(string assetCode, String fromDate, String toDate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 50).Value = assetCode;
                cmd.Parameters.Add("@fromDate", MySqlDbType.VarChar, 100).Value = fromDate;
                cmd.Parameters.Add("@toDate", MySqlDbType.VarChar, 100).Value = toDate;


                // The comma join with && is MySQL's AND. It pairs each history row with its asset
                // by assetCode.
                dt = con.getDBDatatable("SELECT l.logID, l.logTime, l.assetCode, l.deviceTime, l.latitude, l.latitudePole, l.longitude, l.longitudePole, l.speedKPH, l.heading, l.batteryLevel, aa.assetID, aa.assetName FROM log_DeviceEventLog as l, db_accountasset as aa WHERE l.assetCode=aa.assetCode && l.deviceTime > @fromDate && l.deviceTime < @toDate && l.assetCode=@assetCode ORDER BY l.deviceTime ASC;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Creates an active asset and sets both lastUpdateTime and creationTime to the server's
        /// now(). Exceptions reach the caller after the connection is closed.
        /// </summary>
        public bool insertAsset(int assetGroupID, int accountID, string assetName, string assetCode, string description, string assetType)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetGroupID", MySqlDbType.Int32).Value = assetGroupID;
                cmd.Parameters.Add("@accountID", MySqlDbType.Int32).Value = accountID;
                cmd.Parameters.Add("@assetName", MySqlDbType.VarChar, 100).Value = assetName;
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@description", MySqlDbType.TinyText).Value = description;
                cmd.Parameters.Add("@assetType", MySqlDbType.VarChar, 100).Value = assetType;

                flag = con.getDBBool("insert into db_accountasset(assetGroupID,accountID,assetName,assetCode,description,assetType,lastUpdateTime,creationTime,status) values(@assetGroupID,@accountID,@assetName,@assetCode,@description,@assetType,now(),now(),'ACTIVE');", cmd);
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

        /// <summary>
        /// The WHERE clause needs both assetID and accountID, so a pair that does not match changes
        /// nothing. Status and the timestamps are left unchanged.
        /// </summary>
        public bool updateAsset(int assetID, int accountID, int assetGroupID, string assetName, string assetCode, string description, string assetType)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetID", MySqlDbType.Int32).Value = assetID;
                cmd.Parameters.Add("@accountID", MySqlDbType.Int32).Value = accountID;
                cmd.Parameters.Add("@assetName", MySqlDbType.VarChar, 100).Value = assetName;
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@description", MySqlDbType.TinyText).Value = description;
                cmd.Parameters.Add("@assetType", MySqlDbType.VarChar, 100).Value = assetType;
                cmd.Parameters.Add("@assetGroupID", MySqlDbType.Int32).Value = assetGroupID;
                flag = con.getDBBool("update db_accountasset set assetName=@assetName,assetCode=@assetCode,description=@description,assetType=@assetType,assetGroupID=@assetGroupID where assetID=@assetID and accountID=@accountID;", cmd);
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

        /// <summary>
        /// The query text returns every ACTIVE asset in db_accountasset, whatever assetID is
        /// passed.
        /// </summary>
        public DataTable selectAsset(int assetID)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetID", MySqlDbType.Int32).Value = assetID;
                dt = con.getDBDatatable("select a.assetID,a.assetName,a.description,a.assetCode,a.assetType,a.status from db_accountasset a where a.status='ACTIVE';", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Pairs the asset with its group on accountID and assetGroupID. Both must be ACTIVE, so an
        /// active asset in an inactive group returns no row.
        /// </summary>
        public DataTable selectAssetByID(int assetID, int accountID)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetID", MySqlDbType.Int32).Value = assetID;
                cmd.Parameters.Add("@accountID", MySqlDbType.Int32).Value = accountID;
                dt = con.getDBDatatable("select a.accountID,ag.assetGroupID,a.assetID,a.assetName,a.description,a.assetCode,a.assetType,ag.groupName from db_accountasset a,db_accountassetgroup ag where a.accountID=ag.accountID and a.assetGroupID=ag.assetGroupID and a.accountID=@accountID and a.assetID=@assetID and a.status='ACTIVE' and ag.status='ACTIVE';", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Removes the db_accountasset row for this assetID and accountID. Rows in other tables
        /// keyed by the asset's assetCode are not touched by this call.
        /// </summary>
        public bool deleteAsset(int assetID, int accountID)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetID", MySqlDbType.Int32).Value = assetID;
                cmd.Parameters.Add("@accountID", MySqlDbType.Int32).Value = accountID;
                flag = con.getDBBool("delete from db_accountasset where assetID=@assetID and accountID=@accountID", cmd);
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

        /// <summary>
        /// Returns one row per active asset that has a current-event row, with the seconds since
        /// its last reading.
        /// </summary>
        public DataTable selectGetCurrentStatus(int userID)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@userID", MySqlDbType.Int32).Value = userID;
                // lastActivitySeconds is server time minus deviceTime. With now() at 10:05:00 and
                // deviceTime at 10:00:30, TIMEDIFF gives 00:04:30 and TIME_TO_SEC gives 270. LIKE
                // without wildcards here acts as an equality test on status.
                dt = con.getDBDatatable("SELECT a.assetID, a.assetName,dl.assetCode ,a.assetType,a.status, dl.logTime, dl.deviceTime, dl.latitude, dl.longitude, dl.speedKPH, dl.batteryLevel, TIME_TO_SEC(TIMEDIFF(now(),dl.deviceTime)) AS lastActivitySeconds FROM db_AccountAsset AS a, log_DeviceCurrentEventLog AS dl WHERE  a.status LIKE 'Active' and a.assetCode = dl.assetcode;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Returns one asset's history inside a strict deviceTime window, with minTimeToStoppage
        /// joined from accountdevice. The ascending order lets a caller walk consecutive readings.
        /// An asset with no accountdevice row returns nothing.
        /// </summary>
        public DataTable GetStoppageReport(string assetCode, string fromdate, string todate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 50).Value = assetCode;
                cmd.Parameters.Add("@fromdate", MySqlDbType.VarChar, 100).Value = fromdate;
                cmd.Parameters.Add("@todate", MySqlDbType.VarChar, 100).Value = todate;
                dt = con.getDBDatatable("SELECT l.logID, l.logTime,  l.deviceTime, l.latitude, l.latitudePole, l.longitude, l.longitudePole, l.speedKPH, l.heading, l.batteryLevel,l.mileAge, ad.minTimeToStoppage, aa.assetName,aa.assetCode,aa.assetID,l.displayName,aa.status FROM log_DeviceEventLog as l, db_AccountAsset as aa, accountdevice as ad WHERE l.assetCode=ad.assetCode and aa.assetCode=l.assetCode and l.assetCode=@assetCode and l.deviceTime > @fromdate and l.deviceTime < @todate ORDER BY l.deviceTime ASC;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }       

        /// <summary>
        /// The parameters come in todate, fromdate order, so callers must pass the end before the
        /// start. Unlike the stoppage report, this window filters on logTime rather than
        /// deviceTime.
        /// </summary>
        public DataTable GetSpeedAnalysisByAsset(int userID, int assetCode, string todate, string fromdate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@userID", MySqlDbType.Int32).Value = userID;
                // assetCode is bound as Int32, so the SQL compares l.assetCode against a number.
                cmd.Parameters.Add("@assetCode", MySqlDbType.Int32).Value = assetCode;
                cmd.Parameters.Add("@todate", MySqlDbType.VarChar, 100).Value = todate;
                cmd.Parameters.Add("@fromdate", MySqlDbType.VarChar, 100).Value = fromdate;
                dt = con.getDBDatatable("SELECT l.logID, l.logTime, l.assetCode, l.deviceTime, l.latitude, l.latitudePole, l.longitude, l.longitudePole, l.speedKPH, l.heading, l.batteryLevel, ad.minTimeToStoppage, aa.assetID, aa.assetName,l.displayName,aa.status, l.assetCode FROM log_DeviceEventLog as l, db_AccountAsset as aa,  AccountDevice as ad   WHERE l.assetCode=ad.assetCode && aa.assetCode=ad.assetCode && l.assetCode=@assetCode &&  l.logTime < @todate &&  l.logTime > @fromdate;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Groups all active assets' readings in the window by assetCode, giving one row per asset.
        /// speedKPH1 is the highest speed and mileAge the highest mileage seen in that window.
        /// </summary>
        public DataTable GetDailyReportsByDate(int userID, String todate, String fromdate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@userID", MySqlDbType.Int32).Value = userID;
                cmd.Parameters.Add("@fromdate", MySqlDbType.VarChar, 100).Value = fromdate;
                cmd.Parameters.Add("@todate", MySqlDbType.VarChar, 100).Value = todate;
                // The other selected columns are not aggregated, so their values come from one row
                // of each group as MySQL chooses it. They are not tied to the row that held the
                // maximum.
                dt = con.getDBDatatable("SELECT l.logID, l.logTime, l.deviceTime, l.latitude, l.latitudePole, l.longitude, l.longitudePole, max(l.speedKPH) as speedKPH1, l.heading, l.batteryLevel, max(l.mileAge) as mileAge,ad.minTimeToStoppage,aa.assetCode, aa.assetName, aa.assetID,l.displayName,aa.status From log_DeviceEventLog as l, db_AccountAsset as aa,  accountdevice as ad  where l.assetCode=aa.assetCode  && aa.status='Active' &&   l.assetCode=ad.assetCode && l.deviceTime < @todate &&  l.deviceTime > @fromdate GROUP BY l.assetCode;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Filters on logTime with strict bounds and orders by logID. deviceID is matched against
        /// assetCode.
        /// </summary>
        public DataTable GetDailyReportsByDatebyDeviceID(int deviceID, String todate, String fromdate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@deviceID", MySqlDbType.Int32).Value = deviceID;
                cmd.Parameters.Add("@fromdate", MySqlDbType.VarChar, 100).Value = fromdate;
                cmd.Parameters.Add("@todate", MySqlDbType.VarChar, 100).Value = todate;
                // The int is written into the SQL text inside quotes so it compares with assetCode
                // as text. For example, deviceID 1234 becomes l.assetCode='1234'.
                dt = con.getDBDatatable("SELECT l.logID, l.logTime,l.deviceTime, l.latitude, l.latitudePole, l.longitude, l.longitudePole, l.speedKPH , l.heading, l.batteryLevel, l.mileAge,ad.minTimeToStoppage,aa.assetCode, aa.assetName, aa.assetID,l.displayName,aa.status  FROM  log_DeviceEventLog as l, db_AccountAsset as aa,AccountDevice as ad WHERE l.assetCode=ad.assetCode   && aa.assetCode=ad.assetCode  && l.logTime < @todate &&  l.logTime > @fromdate && l.assetCode='" + deviceID + "' order by l.logID Asc;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Returns one asset's history in a strict deviceTime window, oldest first, with mileAge
        /// selected so the caller can work out the distance covered.
        /// </summary>
        public DataTable GetDistanceReportByAssetID(int userID, int assetCode, String todate, String fromdate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@userID", MySqlDbType.Int32).Value = userID;
                cmd.Parameters.Add("@assetCode", MySqlDbType.Int32).Value = assetCode;
                cmd.Parameters.Add("@fromdate", MySqlDbType.VarChar, 100).Value = fromdate;
                cmd.Parameters.Add("@todate", MySqlDbType.VarChar, 100).Value = todate;
                // assetCode is written into the text as a quoted literal, the same way as in
                // GetDailyReportsByDatebyDeviceID.
                dt = con.getDBDatatable("SELECT l.logID, l.logTime, l.assetCode, l.deviceTime, l.mileAge, l.latitude, l.latitudePole, l.longitude, l.longitudePole, l.speedKPH, l.heading, l.batteryLevel,ad.minTimeToStoppage, aa.assetID, aa.assetName,aa.assetID,l.displayName,aa.status FROM log_DeviceEventLog as l, db_AccountAsset as aa,accountdevice as ad WHERE l.assetCode=aa.assetCode && l.assetCode=ad.assetCode && l.assetCode='" + assetCode + "' && l.deviceTime < @todate && l.deviceTime > @fromdate order by l.deviceTime ASC;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }
        
        public DataTable GetMonthlyReportsByDatebyDeviceID(int userID, String assetCode, String todate, String fromdate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@userID", MySqlDbType.Int32).Value = userID;
                cmd.Parameters.Add("@deviceID", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@fromdate", MySqlDbType.VarChar, 100).Value = fromdate;
                cmd.Parameters.Add("@todate", MySqlDbType.VarChar, 100).Value = todate;
                // The selected status is ad.status from accountdevice, and no status filter
                // applies, so inactive assets are returned too.
                dt = con.getDBDatatable("SELECT l.logID, l.logTime,l.deviceTime, l.latitude, l.latitudePole, l.longitude, l.longitudePole, l.speedKPH , l.heading, l.batteryLevel, l.mileAge,ad.minTimeToStoppage,aa.assetID,aa.assetName,aa.assetCode,ad.status  FROM  log_DeviceEventLog as l, db_AccountAsset as aa,AccountDevice as ad WHERE l.assetCode=ad.assetCode   && aa.assetCode=ad.assetCode  && l.deviceTime <= @todate &&  l.deviceTime >= @fromdate && l.assetCode=@deviceID order by l.logID Asc;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }
        /// <summary>
        /// Returns every active asset's readings in an inclusive deviceTime window, oldest first.
        /// Rows of different assets are interleaved by time, so a caller must split them by
        /// assetCode.
        /// </summary>
        public DataTable GetTripReportsByDate(int userID, String todate, String fromdate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@userID", MySqlDbType.Int32).Value = userID;
                cmd.Parameters.Add("@fromdate", MySqlDbType.VarChar, 100).Value = fromdate;
                cmd.Parameters.Add("@todate", MySqlDbType.VarChar, 100).Value = todate;
                dt = con.getDBDatatable("SELECT l.logID, l.logTime, l.deviceTime, l.latitude, l.latitudePole, l.longitude, l.longitudePole, l.speedKPH, l.heading, l.batteryLevel, l.mileAge,ad.minTimeToStoppage,aa.assetCode, aa.assetName, aa.assetID,l.displayName,aa.status From log_DeviceEventLog as l, db_AccountAsset as aa,  accountdevice as ad  where l.assetCode=aa.assetCode  && aa.status='Active' &&   l.assetCode=ad.assetCode  && l.deviceTime <= @todate &&  l.deviceTime >= @fromdate order by l.deviceTime Asc;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }
        public DataTable GetTripReportsByDatebyDeviceID(int userID, String assetCode, String todate, String fromdate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@userID", MySqlDbType.Int32).Value = userID;
                cmd.Parameters.Add("@deviceID", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@fromdate", MySqlDbType.VarChar, 100).Value = fromdate;
                cmd.Parameters.Add("@todate", MySqlDbType.VarChar, 100).Value = todate;
                dt = con.getDBDatatable("SELECT l.logID, l.logTime, l.deviceTime, l.latitude, l.latitudePole, l.longitude, l.longitudePole, l.speedKPH, l.heading, l.batteryLevel, l.mileAge,ad.minTimeToStoppage,aa.assetCode, aa.assetName, aa.assetID,l.displayName,aa.status From log_DeviceEventLog as l, db_AccountAsset as aa,  accountdevice as ad  where l.assetCode=aa.assetCode  and aa.status='Active' and   l.assetCode=ad.assetCode  and l.deviceTime <= @todate and  l.deviceTime >= @fromdate and l.assetCode=@deviceID order by l.deviceTime Asc;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }
       
        /// <summary>
        /// No time window and no ORDER BY, so it reads the whole history of every active asset in
        /// whatever order the server returns.
        /// </summary>
        public DataTable selectDeviceList1()
        {
            try
            {
                cmd = new MySqlCommand();
                dt = con.getDBDatatable("SELECT l.logID, l.logTime, l.deviceTime, l.latitude, l.latitudePole, l.longitude, l.longitudePole,l.speedKPH, l.heading, l.batteryLevel, l.mileAge,l.displayName,l.rawInputs,aa.assetCode, aa.assetName, aa.assetID,aa.status From log_DeviceEventLog as l, db_AccountAsset as aa,  accountdevice as ad  where l.assetCode=aa.assetCode  and aa.status='Active' and  l.assetCode=ad.assetCode;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Returns one asset's readings for the deviceTime prefix in fromdate. Only rows whose
        /// rawInputs is exactly eight characters long with 0 or 1 as the first character are kept.
        /// </summary>
        public DataTable GetBatteryReportbyDate(string assetCode, String fromdate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@fromdate", MySqlDbType.VarChar, 100).Value = fromdate;
                // concat(@fromdate,'%') makes a prefix match on the text of deviceTime, so a
                // shorter fromdate covers a wider span. In the rawInputs patterns each _ stands
                // for exactly one character. For example, "10110000" passes this filter because it
                // starts with 1, while "2011" fails on both the first character and the length.
                dt = con.getDBDatatable("SELECT l.logID, l.logTime, l.deviceTime, l.latitude, l.latitudePole, l.longitude, l.longitudePole,l.speedKPH, l.heading, l.batteryLevel, l.mileAge,l.displayName,l.rawInputs,aa.assetCode, aa.assetName, aa.assetID,aa.status From log_DeviceEventLog as l, db_AccountAsset as aa,  accountdevice as ad  where l.assetCode=aa.assetCode  and aa.status='Active' and   l.assetCode=ad.assetCode  and l.deviceTime like concat(@fromdate,'%') and l.assetCode=@assetCode and (l.rawInputs like '0_______' or l.rawInputs like '1_______');", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }
        /// <summary>
        /// Same prefix window as GetBatteryReportbyDate, but the pattern tests the second character
        /// of the eight-character rawInputs. "10110000" passes because its second character is 0.
        /// </summary>
        public DataTable GetACReportbyDate(string assetCode, String fromdate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@fromdate", MySqlDbType.VarChar, 100).Value = fromdate;
                dt = con.getDBDatatable("SELECT l.logID, l.logTime, l.deviceTime, l.latitude, l.latitudePole, l.longitude, l.longitudePole,l.speedKPH, l.heading, l.batteryLevel, l.mileAge,l.displayName,l.rawInputs,aa.assetCode, aa.assetName, aa.assetID,aa.status From log_DeviceEventLog as l, db_AccountAsset as aa,  accountdevice as ad  where l.assetCode=aa.assetCode  and aa.status='Active' and   l.assetCode=ad.assetCode  and l.deviceTime like concat(@fromdate,'%') and l.assetCode=@assetCode and (l.rawInputs like '_0______' or l.rawInputs like '_1______');", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }
        /// <summary>
        /// Same as the two reports above, but the third character must be 0 or 1. "10110000" passes
        /// with 1 in that position.
        /// </summary>
        public DataTable GetIgnReportbyDate(string assetCode, String fromdate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@fromdate", MySqlDbType.VarChar, 100).Value = fromdate;
                dt = con.getDBDatatable("SELECT l.logID, l.logTime, l.deviceTime, l.latitude, l.latitudePole, l.longitude, l.longitudePole,l.speedKPH, l.heading, l.batteryLevel, l.mileAge,l.displayName,l.rawInputs,aa.assetCode, aa.assetName, aa.assetID,aa.status From log_DeviceEventLog as l, db_AccountAsset as aa,  accountdevice as ad  where l.assetCode=aa.assetCode  and aa.status='Active' and   l.assetCode=ad.assetCode  and l.deviceTime like concat(@fromdate,'%') and l.assetCode=@assetCode and (l.rawInputs like '__0_____' or l.rawInputs like '__1_____');", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Fills only assetName, assetCode and status. Every other column, including the
        /// timestamps, takes the table's default.
        /// </summary>
        public bool insertAsset(string assetName, string assetCode)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetName", MySqlDbType.VarChar, 100).Value = assetName;
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                flag = con.getDBBool("insert into db_accountasset(assetName,assetCode,status) values(@assetName,@assetCode,'ACTIVE');", cmd);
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
        /// <summary>
        /// Returns every asset regardless of status, unlike selectAsset, which keeps only ACTIVE
        /// rows.
        /// </summary>
        public DataTable SelectAllAssets()
        {
            try
            {
                cmd = new MySqlCommand();
                dt = con.getDBDatatable("SELECT assetID,assetName,assetCode,description,assetType,status FROM db_accountasset;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }
        /// <summary>
        /// Both SET and WHERE use the same assetCode, so the code itself stays the same and only
        /// assetName changes. Every row with that code is updated.
        /// </summary>
        public bool updateAsset(string assetName, string assetCode)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetName", MySqlDbType.VarChar, 100).Value = assetName;
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                flag = con.getDBBool("update db_accountasset set assetName=@assetName,assetCode=@assetCode where assetCode=@assetCode;", cmd);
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

        /// <summary>
        /// Creates a profile with status ACTIVE and dataSync Enable. lastlogindate and currentdate
        /// are stored exactly as the caller passes them.
        /// </summary>
        public bool insertprofileAccount(string userName, string password, string host_Name, string apiKey,DateTime lastlogindate,DateTime currentdate)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@userName", MySqlDbType.VarChar, 100).Value = userName;
                cmd.Parameters.Add("@password", MySqlDbType.VarChar, 100).Value = password;
                cmd.Parameters.Add("@host_Name", MySqlDbType.VarChar, 100).Value = host_Name;
                cmd.Parameters.Add("@apiKey", MySqlDbType.VarChar, 100).Value = apiKey;
                cmd.Parameters.Add("@lastlogindate", MySqlDbType.DateTime).Value =lastlogindate;
                cmd.Parameters.Add("@currentdate", MySqlDbType.DateTime).Value =currentdate;
                flag = con.getDBBool("insert into  db_profileaccount(userName,password,host_Name,apiKey,lastlogindate,currentdate,status,dataSync) values(@userName,@password,@host_Name,@apiKey,@lastlogindate,@currentdate,'ACTIVE','Enable');", cmd);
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


        /// <summary>
        /// The email argument is matched against userName, and only an Active profile whose
        /// password also matches gets the new apiKey.
        /// </summary>
        public bool updateAPIkey( string apiKey, string emailid, string password)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@email", MySqlDbType.VarChar, 100).Value = emailid;
                cmd.Parameters.Add("@passCode", MySqlDbType.VarChar, 100).Value = password;
                cmd.Parameters.Add("@apiKey", MySqlDbType.VarChar, 100).Value = apiKey;             
                flag = con.getDBBool("update db_profileaccount set apiKey=@apiKey where db_profileaccount.userName=@email and db_profileaccount.password=@passCode and db_profileaccount.status='Active';", cmd);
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

        /// <summary>
        /// Stores the per-asset timing settings in accountdevice, keyed by assetCode. The reports
        /// read minTimeToStoppage from this table, and they join it on assetCode, so an asset
        /// without this row drops out of them.
        /// </summary>
        public bool insertAccountDevice(string assetCode, int pollTime,int minTimeToStoppage,int minTimeToUnreachable,string assetName)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@pollTime", MySqlDbType.Int32).Value = pollTime;
                cmd.Parameters.Add("@minTimeToUnreachable", MySqlDbType.Int32).Value = minTimeToUnreachable;
                cmd.Parameters.Add("@minTimeToStoppage", MySqlDbType.Int32).Value = minTimeToStoppage;
                cmd.Parameters.Add("@assetName", MySqlDbType.VarChar, 100).Value = assetName;
                flag = con.getDBBool("insert into  accountdevice(assetCode,pollTime,minTimeToStoppage,minTimeToUnreachable,status,assetName) values(@assetCode,@pollTime,@minTimeToStoppage,@minTimeToUnreachable,'Active',@assetName);", cmd);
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

        /// <summary>
        /// Rewrites the timings of every accountdevice row with this assetCode. Setting assetCode
        /// to its own value leaves the key unchanged.
        /// </summary>
        public bool updateAccountDevice(string assetCode, int pollTime,int minTimeToStoppage,int minTimeToUnreachable)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@pollTime", MySqlDbType.Int32).Value = pollTime;
                cmd.Parameters.Add("@minTimeToUnreachable", MySqlDbType.Int32).Value = minTimeToUnreachable;
                cmd.Parameters.Add("@minTimeToStoppage", MySqlDbType.Int32).Value = minTimeToStoppage;
                flag = con.getDBBool("update  accountdevice set assetCode=@assetCode,pollTime=@pollTime,minTimeToStoppage=@minTimeToStoppage,minTimeToUnreachable=@minTimeToUnreachable where assetCode=@assetCode;", cmd);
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

        /// <summary>
        /// Adds a row to the latest-reading table. Neither displayName nor the pole columns are
        /// written here, so they take the table's defaults.
        /// </summary>
        public bool insertlog_devicecurrenteventlog(DateTime logTime, string assetCode,DateTime deviceTime,double latitude, double longitude,double speedKPH,double heading,double batteryLevel,double mileAge,DateTime lastUpdatedAt,string rawInputs)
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
                cmd.Parameters.Add("@lastUpdatedAt", MySqlDbType.DateTime).Value = lastUpdatedAt;
                cmd.Parameters.Add("@rawInputs", MySqlDbType.VarChar, 100).Value = rawInputs;
                flag = con.getDBBool("insert into  log_devicecurrenteventlog(logTime,assetCode,deviceTime,latitude,longitude,speedKPH,heading,batteryLevel,mileAge, lastUpdatedAt,rawInputs) values(@logTime,@assetCode,@deviceTime,@latitude,@longitude,@speedKPH,@heading,@batteryLevel,@mileAge, @lastUpdatedAt,@rawInputs);", cmd);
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

        /// <summary>
        /// Overwrites the reading of every row with this assetCode. A code with no row changes
        /// nothing, and the insert method above creates that row.
        /// </summary>
        public bool updatelog_devicecurrenteventlog(DateTime logTime, string assetCode, DateTime deviceTime, double latitude, double longitude, double speedKPH, double heading, double batteryLevel, double mileAge, DateTime lastUpdatedAt,string rawInputs)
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
                cmd.Parameters.Add("@lastUpdatedAt", MySqlDbType.DateTime).Value = lastUpdatedAt;
                cmd.Parameters.Add("@rawInputs", MySqlDbType.VarChar, 100).Value = rawInputs;
                flag = con.getDBBool("update log_devicecurrenteventlog set logTime=@logTime,deviceTime=@deviceTime,latitude=@latitude,longitude=@longitude,speedKPH=@speedKPH,heading=@heading,batteryLevel=@batteryLevel,mileAge=@mileAge, lastUpdatedAt=@lastUpdatedAt ,rawInputs=@rawInputs where assetCode=@assetCode;", cmd);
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

        /// <summary>
        /// Appends one reading to the history table that the reports query, including displayName.
        /// </summary>
        public bool insertlog_deviceeventlog(DateTime logTime, string assetCode, DateTime deviceTime, double latitude, double longitude, double speedKPH, double heading, double batteryLevel, double mileAge,string displayName,DateTime lastUpdatedAt, string rawInputs)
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
                cmd.Parameters.Add("@displayName", MySqlDbType.VarChar, 50).Value = displayName;
                cmd.Parameters.Add("@lastUpdatedAt", MySqlDbType.DateTime).Value = lastUpdatedAt;
                cmd.Parameters.Add("@rawInputs", MySqlDbType.VarChar, 100).Value = rawInputs;
                flag = con.getDBBool("insert into  log_deviceeventlog(logTime,assetCode,deviceTime,latitude,longitude,speedKPH,heading,batteryLevel,mileAge,displayName ,lastUpdatedAt,rawInputs) values(@logTime,@assetCode,@deviceTime,@latitude,@longitude,@speedKPH,@heading,@batteryLevel,@mileAge,@displayName, @lastUpdatedAt,@rawInputs);", cmd);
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

        /// <summary>
        /// SELECT * returns the columns as the table defines them, so readers should look them up
        /// by name rather than position.
        /// </summary>
        public DataTable SelectAlldeviceeventlog(string assetCode)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                dt = con.getDBDatatable("SELECT * FROM log_deviceeventlog where assetCode=@assetCode;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Deletes every history row for this asset code, which empties all of that asset's
        /// reports.
        /// </summary>
        public bool deletedevicetime(string assetCode)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                flag = con.getDBBool("delete from log_deviceeventlog where assetCode=@assetCode", cmd);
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

        /// <summary>
        /// The WHERE clause matches on assetCode only, so every history row of that asset is set to
        /// the same values.
        /// </summary>
        public bool updatelog_deviceeventlog(DateTime logTime, string assetCode, DateTime deviceTime, double latitude, double longitude, double speedKPH, double heading, double batteryLevel, double mileAge, string displayName, DateTime lastUpdatedAt,string rawInputs)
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
                cmd.Parameters.Add("@displayName", MySqlDbType.VarChar, 50).Value = displayName;
                cmd.Parameters.Add("@lastUpdatedAt", MySqlDbType.DateTime).Value = lastUpdatedAt;
                cmd.Parameters.Add("@rawInputs", MySqlDbType.VarChar, 100).Value = rawInputs;
                flag = con.getDBBool("update log_deviceeventlog set logTime=@logTime,deviceTime=@deviceTime,latitude=@latitude,longitude=@longitude,speedKPH=@speedKPH,heading=@heading,batteryLevel=@batteryLevel,mileAge=@mileAge,displayName=@displayName,lastUpdatedAt=@lastUpdatedAt,rawInputs=@rawInputs where assetCode=@assetCode;", cmd);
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

        /// <summary>
        /// Times are stored as text, with deviceTime limited to 45 characters, so they must already
        /// be in the form the readers expect.
        /// </summary>
        public bool insert_currentlog(string assetCode, string deviceTime, string updatelogTime, string assetName)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@deviceTime", MySqlDbType.VarChar, 45).Value = deviceTime;
                cmd.Parameters.Add("@updatelogTime", MySqlDbType.VarChar, 100).Value = updatelogTime;
                cmd.Parameters.Add("@assetName", MySqlDbType.VarChar, 100).Value = assetName;
                flag = con.getDBBool("insert into db_currentlog(assetCode,deviceTime,updatelogTime,assetName)values(@assetCode,@deviceTime,@updatelogTime,@assetName);", cmd);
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
        /// <summary>
        /// Rewrites every db_currentlog row with this assetCode, assetName included.
        /// </summary>
        public bool update_currentlog(string assetCode, string deviceTime, string updatelogTime, string assetName)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@deviceTime", MySqlDbType.VarChar, 45).Value = deviceTime;
                cmd.Parameters.Add("@updatelogTime", MySqlDbType.VarChar, 100).Value = updatelogTime;
                cmd.Parameters.Add("@assetName", MySqlDbType.VarChar, 100).Value = assetName;
                flag = con.getDBBool("update db_currentlog set assetCode=@assetCode, deviceTime=@deviceTime,updatelogTime=@updatelogTime,assetName=@assetName where assetCode=@assetCode;", cmd);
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
        /// <summary>
        /// Returns the bookkeeping row of each asset without assetName.
        /// </summary>
        public DataTable SelectAllcurrentAssets()
        {
            try
            {
                cmd = new MySqlCommand();
                dt = con.getDBDatatable("SELECT assetCode,deviceTime,updatelogTime FROM db_currentlog;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }

        /// <summary>
        /// Records a start and end time for an asset code as text in db_olddatalog.
        /// </summary>
        public bool insert_olddatalog(string assetCode, string deviceTime,string startTime,string endTime,string assetName)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@deviceTime", MySqlDbType.VarChar, 45).Value = deviceTime;
                cmd.Parameters.Add("@startTime", MySqlDbType.VarChar, 100).Value =startTime;
                cmd.Parameters.Add("@endTime", MySqlDbType.VarChar, 100).Value = endTime;
                cmd.Parameters.Add("@assetName", MySqlDbType.VarChar, 100).Value = assetName;
                flag = con.getDBBool("insert into db_olddatalog(assetCode,deviceTime,startTime,endTime,assetName)values(@assetCode,@deviceTime,@startTime,@endTime,@assetName);", cmd);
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
        /// <summary>
        /// Updates deviceTime and the time span for this asset code; assetName keeps its stored
        /// value.
        /// </summary>
        public bool update_olddatalog(string assetCode, string deviceTime, string startTime, string endTime)
        {
            try
            {
                cmd = new MySqlCommand();
                cmd.Parameters.Add("@assetCode", MySqlDbType.VarChar, 100).Value = assetCode;
                cmd.Parameters.Add("@deviceTime", MySqlDbType.VarChar, 45).Value = deviceTime;
                cmd.Parameters.Add("@startTime", MySqlDbType.VarChar, 100).Value = startTime;
                cmd.Parameters.Add("@endTime", MySqlDbType.VarChar, 100).Value = endTime;
                flag = con.getDBBool("update db_olddatalog set assetCode=@assetCode, deviceTime=@deviceTime,startTime=@startTime,endTime=@endTime where assetCode=@assetCode;", cmd);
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
        /// <summary>
        /// Returns every db_olddatalog row with its stored span, without assetName, and without
        /// filtering or ordering.
        /// </summary>
        public DataTable SelectAlloldAssets()
        {
            try
            {
                cmd = new MySqlCommand();
                dt = con.getDBDatatable("SELECT assetCode,deviceTime,startTime,endTime FROM db_olddatalog;", cmd);
                return dt;
            }
            catch
            {
                return dt;
            }
            finally
            {
                con.closeConnection();
            }
        }
    }
}
