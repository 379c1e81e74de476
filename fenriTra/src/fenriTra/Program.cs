/*
 * Runs as a windowless background process that fills a local MySQL archive with per-asset position
 * points fetched from a remote HTTP API, one table per day. Main starts a BackgroundWorker and
 * keeps the process alive with a message loop. bw_DoWork loops forever: each pass loads login
 * details into globalClass, pings globalClass.pingHost, checks the key with check_valid_key and,
 * on code 1002, walks the asset rows from SelectAlloldAssets. For each asset and day it POSTs a
 * routeplayback request, inserts the returned points into PelbeTia_archived plus a yyyyMMdd
 * suffix, and reports each step through the update_olddatalog calls. An exception inside a pass is
 * written by LogFileWrite to a dated text file, and the next pass starts over.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using syvonix;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.ComponentModel;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Net;
using System.Data;
using System.Globalization;
using System.Data.SqlClient;

using MySql.Data.MySqlClient;
using System.Net.NetworkInformation;
namespace fenriTra
{
    public static class Program
    {

        /// <summary>
        /// Detaches the process from its console so that no console window remains for this
        /// background program.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool FreeConsole();


        /// <summary>
        /// The single worker that runs the archive loop; bw_DoWork assigns it the sender, which is
        /// this same object.
        /// </summary>
        public static BackgroundWorker bw = new BackgroundWorker();

        /// <summary>
        /// JsonProperty fixes each JSON key to the given name, so renaming a C# property does not
        /// change the wire format.
        /// </summary>
        public class userKey
        {
            [Newtonsoft.Json.JsonProperty(PropertyName = "userName")]
            public string userName { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "passCode")]
            public string passCode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "apiKey")]
            public string apiKey { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "action")]
            public string action { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "hostName")]
            public string hostName { get; set; }

            [Newtonsoft.Json.JsonProperty(PropertyName = "assetCode")]
            public string assetCode { get; set; }

        }
        /// <summary>
        /// Reply of check_valid_key; bw_DoWork compares success as text against "1002" and does not
        /// read message.
        /// </summary>
        public class result
        {

            public string success { get; set; }

            public string message { get; set; }



        }


        /// <summary>
        /// One asset entry: display name, code and numeric id.
        /// </summary>
        public class Account_Asset
        {

            public string assetName { get; set; }
            public string assetCode { get; set; }

            public int assetID { get; set; }



        }

        /// <summary>
        /// Shape of an asset list reply: a message plus the assets in data.
        /// </summary>
        public class total_Asset
        {
            public string message { get; set; }
            public List<Account_Asset> data { get; set; }
        }




        /// <summary>
        /// Every field is a string, so numbers and times keep the exact text the API sent.
        /// </summary>
        public class Device_Log_data
        {
            public string assetcodesuccess { get; set; }
            public string assetcodemessage { get; set; }
            public string deviceTime { get; set; }
            public string latitude { get; set; }
            public string longitude { get; set; }
            public string speedKPH { get; set; }
            public string heading { get; set; }
            public string batteryLevel { get; set; }
            public string mileAge { get; set; }
            public string displayName { get; set; }
            public string rawInputs { get; set; }
       


        }

        public class Device_Log
        {
            public string success { get; set; }

            public string message { get; set; }
            


        }




        /// <summary>
        /// Wires up the worker, starts it once and then blocks in Application.Run, whose message
        /// loop keeps the process alive with no form; the worker runs on a background thread-pool
        /// thread, which would not keep the process running if Main returned.
        /// </summary>
        static void Main(string[] args)
        {

            FreeConsole();
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);

            if (!bw.IsBusy)
            {
                LogFileWrite("start");
                bw.RunWorkerAsync();
                Thread.Sleep(1000);
            }
            Application.Run();

        }
        public static void tray_MouseClick(object sender, MouseEventArgs e)
        {

        }
        /// <summary>
        /// Never returns on its own. Each pass of the while loop redoes the whole cycle from the
        /// login query, so values such as endTime below are rebuilt every pass. With no login rows
        /// a pass does nothing, and the next pass starts at once.
        /// </summary>
        public static void bw_DoWork(object sender, DoWorkEventArgs e)
        {

            bw = sender as BackgroundWorker;
            while (true)
            {
                Application.DoEvents();
                // Only the first row is used; it must have the columns apiKey, userName, password,
                // host_Name and profileID.
                DataTable dt = module1Panel.module1.loginUser1();
                if (dt.Rows.Count > 0)
                {

                    globalClass.apiKey = dt.Rows[0]["apiKey"].ToString();
                    globalClass.userName = dt.Rows[0]["userName"].ToString();
                    globalClass.password1 = dt.Rows[0]["password"].ToString();
                    globalClass.hostName = dt.Rows[0]["host_Name"].ToString();
                    // This conversion runs before the try, so a profileID that is not an integer
                    // throws past the catch below and ends DoWork.
                    globalClass.userID = Convert.ToInt32(dt.Rows[0]["profileID"].ToString());
                    try
                    {
                        Ping p = new Ping();
                        string ip = globalClass.pingHost;
                        byte[] bytes = new byte[32];
                        int waitTime = 40000;
                        PingOptions options = new PingOptions();

                        // Sends 32 zero bytes with a 40000 ms timeout; any status but Success, a
                        // timeout included, goes to the connection message branch.
                        PingReply reply = p.Send(ip, waitTime, bytes, options);
                        if (reply.Status == IPStatus.Success)
                        {

                            // Net work Connected Available;
                            string key = getDataPanel.getData.check_valid_key();
                            result r1 = Newtonsoft.Json.JsonConvert.DeserializeObject<result>(key);
                            string checkok = r1.success;

                            // success is compared as text; only a reply of 1002 lets the archive
                            // work run.
                            if (checkok == "1002")
                            {

                                LogFileWrite("success");
                           
                                string assetCode = "";
                                string assetName = "";

                                // Each row must have assetCode, assetName, startTime and endTime
                                // columns.
                                DataTable dt1 = module1Panel.module1.SelectAlloldAssets();




                                // oldTime is the marker end value: a row whose end date equals it
                                // takes the first branch below. The same text is also passed on to
                                // update_olddatalog.
                                string oldTime = "1000-01-01 00:00:00";
                                DateTime oldStartTime = Convert.ToDateTime(oldTime);
                                // Rows[0] is read before the Count check below, so an empty asset
                                // table throws here, and the pass ends in the catch with the error
                                // logged.
                                string startTime1 = dt1.Rows[0]["startTime"].ToString();
                                string endTime1 = dt1.Rows[0]["endTime"].ToString();
                                // Parsing, formatting as yyyy-MM-dd and parsing again drops the
                                // time of day, so every comparison below is by whole day.
                                DateTime startTime = Convert.ToDateTime(Convert.ToDateTime(startTime1).ToString("yyyy-MM-dd"));
                                DateTime endTime = Convert.ToDateTime(Convert.ToDateTime(endTime1).ToString("yyyy-MM-dd"));
                                // Today at midnight; the day loop stops once endTime reaches it.
                                DateTime getEndCheckDate = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd"));
                                DateTime getCheckFinalEndDate = Convert.ToDateTime((DateTime.Now.Date.AddDays(-1)).ToString("yyyy-MM-dd"));
                                if (dt1.Rows.Count > 0)
                                {
                                    // A marker row is refetched on its own. A non-marker row runs
                                    // the day loop, which covers every row, but endTime is shared
                                    // across this loop, so after the first such row has pushed it
                                    // up to today, later rows find the while condition false until
                                    // the next pass.
                                    for (int i = 0; i < dt1.Rows.Count; i++)
                                    {

                                        LogFileWrite("success");
                                        assetCode = dt1.Rows[i]["assetCode"].ToString();
                                        assetName = dt1.Rows[i]["assetName"].ToString();
                                        string endtime1 = dt1.Rows[i]["endTime"].ToString();
                                        string starttime1 = dt1.Rows[i]["startTime"].ToString();
                                        DateTime startTime2 = Convert.ToDateTime(Convert.ToDateTime(starttime1).ToString("yyyy-MM-dd"));
                                        DateTime endTime2 = Convert.ToDateTime(Convert.ToDateTime(endtime1).ToString("yyyy-MM-dd"));
                                        // checkoldTime names this row's table: the row's start
                                        // date as yyyyMMdd.
                                        string checkoldTime = startTime2.ToString("yyyyMMdd");
                                        if (endTime2 == oldStartTime)
                                        {
                                            LogFileWrite("success1");

                                            // A table name cannot be a parameter, so the date
                                            // suffix is concatenated while assetCode is bound. The
                                            // asset's rows are deleted first, so the refetch below
                                            // does not sit beside an old copy.
                                            string deleteQuery = "DELETE FROM PelbeTia_archived" + checkoldTime + " WHERE assetCode=@assetCode ;";
                                            // The same connection string literal is repeated at
                                            // each database use below, and each use opens and
                                            // closes its own connection; changing the server means
                                            // editing every copy.
                                            string MyConn1 = "server=localhost;database=syvonix4;uid=root;pwd=YOUR_DB_PASSWORD;";

                                            MySqlConnection conn1 = new MySqlConnection(MyConn1);
                                            conn1.Open();
                                            MySqlCommand cmd1 = new MySqlCommand(deleteQuery, conn1);
                                            cmd1.Parameters.AddWithValue("@assetCode", assetCode);
                                            cmd1.ExecuteNonQuery();
                                            cmd1.Dispose();
                                            conn1.Close();

                                            // The fetched day is the one before the start date:
                                            // with start date D the request covers D-1 from
                                            // 00:00:00 to 23:59:59, and the points go into table
                                            // D.
                                            DateTime todateTime = startTime2.AddDays(-1);
                                            string start = todateTime.ToString("yyyy-MM-dd") + " 00:00:00";
                                            string end = todateTime.ToString("yyyy-MM-dd") + " 23:59:59";


                                            ASCIIEncoding encoding = new ASCIIEncoding();
                                            // make the request
                                            string postData12 = "userName=" + Uri.EscapeDataString(globalClass.userName) + "&passCode=" + Uri.EscapeDataString(globalClass.password1) + "&apiKey=" + Uri.EscapeDataString(globalClass.apiKey) + "&assetCode=" + Uri.EscapeDataString(assetCode) + "&startdatetime=" + start + "&enddatetime=" + end + "&action=routeplayback";

                                            // Credentials and assetCode are percent-escaped and
                                            // the dates hold only digits, hyphens, spaces and
                                            // colons, so ASCII encoding gives one byte per
                                            // character and the byte count is the ContentLength.
                                            byte[] data = encoding.GetBytes(postData12);

                                            // set method as post
                                            WebRequest req = WebRequest.Create(globalClass.apiUrl);
                                            req.Method = "POST";

                                            // set content type
                                            req.ContentType = "application/x-www-form-urlencoded";

                                            // set content length
                                            req.ContentLength = data.Length;

                                            // get stream data out of webrequest object
                                            Stream newStream = req.GetRequestStream();
                                            // The body is written in full and the stream closed
                                            // before GetResponse is called.
                                            newStream.Write(data, 0, data.Length);
                                            newStream.Close();

                                            // get response from server and read data streaming out of it
                                            WebResponse response = req.GetResponse();
                                            newStream = response.GetResponseStream();
                                            string responseString = "";

                                            using (var reader = new StreamReader(newStream))
                                            {
                                                responseString = reader.ReadToEnd();

                                            }
                                            // A reply that is not JSON throws here. A reply
                                            // without count makes jsonArray null and throws at
                                            // Count. Both end in the catch. This branch never
                                            // reads the reply's success code.
                                            JObject json = JObject.Parse(responseString);
                                            JArray jsonArray = (JArray)json["count"];

                                            if (jsonArray.Count > 0)
                                            {

                                                for (int j = 0; j < jsonArray.Count; j++)
                                                {

                                                    JObject ag = (JObject)jsonArray[j];




                                                    string MyConn2 = "server=localhost;database=syvonix4;uid=root;pwd=YOUR_DB_PASSWORD;";

                                                    MySqlConnection conn2 = new MySqlConnection(MyConn2);
                                                    conn2.Open();
                                                    // Same table as the delete above. This branch does
                                                    // not create it, so a missing table throws and the
                                                    // pass ends in the catch.
                                                    string query = "insert into  PelbeTia_archived" + checkoldTime + "(logTime,assetCode,deviceTime,latitude,longitude,speedKPH,heading,batteryLevel,mileAge, assetName,displayName,rawInputs) values(@logTime,@assetCode,@deviceTime,@latitude,@longitude,@speedKPH,@heading,@batteryLevel,@mileAge,@assetName,@displayName,@rawInputs)";

                                                    MySqlCommand cmd2 = new MySqlCommand(query, conn2);
                                                    // logTime and deviceTime both get the point's
                                                    // deviceTime text, which MySQL parses into the
                                                    // datetime columns.
                                                    cmd2.Parameters.AddWithValue("@logTime", (string)ag["deviceTime"]);
                                                    cmd2.Parameters.AddWithValue("@assetCode", assetCode);
                                                    cmd2.Parameters.AddWithValue("@deviceTime", (string)ag["deviceTime"]);
                                                    cmd2.Parameters.AddWithValue("@latitude", Convert.ToDouble((string)ag["latitude"], CultureInfo.InvariantCulture));
                                                    cmd2.Parameters.AddWithValue("@longitude", Convert.ToDouble((string)ag["longitude"], CultureInfo.InvariantCulture));
                                                    cmd2.Parameters.AddWithValue("@speedKPH", Convert.ToDouble((string)ag["speedKPH"], CultureInfo.InvariantCulture));
                                                    cmd2.Parameters.AddWithValue("@heading", Convert.ToDouble((string)ag["heading"], CultureInfo.InvariantCulture));
                                                    cmd2.Parameters.AddWithValue("@batteryLevel", Convert.ToDouble((string)ag["batteryLevel"], CultureInfo.InvariantCulture));
                                                    cmd2.Parameters.AddWithValue("@mileAge", Convert.ToDouble((string)ag["mileAge"], CultureInfo.InvariantCulture));
                                                    cmd2.Parameters.AddWithValue("@assetName", (string)ag["assetName"]);
                                                    cmd2.Parameters.AddWithValue("@displayName", (string)ag["displayName"]);
                                                    cmd2.Parameters.AddWithValue("@rawInputs", (string)ag["rawInputs"]);
                                                    cmd2.ExecuteNonQuery();
                                                    conn2.Close();


                                                    // Called after each stored point with that point's
                                                    // device time, the row's start date as text and the
                                                    // marker value.
                                                    module1Panel.module1.update_olddatalog(assetCode, Convert.ToDateTime((string)ag["deviceTime"]), startTime2.ToString(), oldTime);
                                                }
                                                // Called once after all points of the day are
                                                // stored.
                                                module1Panel.module1.update_olddatalog1(assetCode, startTime2.ToString());
                                            }
                                            else
                                            {
                                                // An empty reply still records the day, with the
                                                // start date text passed twice.
                                                module1Panel.module1.update_olddatalog2(assetCode, startTime2.ToString(), startTime2.ToString());

                                            }

                                        }
                                        else

                                        {
                                            LogFileWrite("success2");
                                            // An in-progress first row gives no day to start from; this row's own end date does.
                                            if (endTime == oldStartTime)
                                                endTime = endTime2;
                                            // With endTime at day D and today D+3, the loop runs
                                            // three times: endTime becomes D+1, D+2 and D+3, and
                                            // the fetched days in endgetTime are D, D+1 and D+2.
                                            // Each day is stored in the table named after the
                                            // following day.
                                            while (endTime < getEndCheckDate)
                                            {

                                                // Incremented first, so the table day is always one
                                                // ahead of the fetched day endgetTime.
                                                endTime = endTime.AddDays(1);
                                                DateTime endgetTime = endTime.AddDays(-1);
                                                // checkTimedb names the table after endTime, the day
                                                // after the data it will hold.
                                                string checkTimedb = endTime.ToString("yyyyMMdd");

                                                if (dt1.Rows.Count > 0)
                                                {
                                                    // Each day is checked against every asset row.
                                                    for (int k = 0; k < dt1.Rows.Count; k++)
                                                    {

                                                        assetCode = dt1.Rows[k]["assetCode"].ToString();
                                                        assetName = dt1.Rows[k]["assetName"].ToString();
                                                        string rowEndTime = dt1.Rows[k]["endTime"].ToString();
                                                        string rowStartTime = dt1.Rows[k]["startTime"].ToString();
                                                        DateTime rowStartDate = Convert.ToDateTime(Convert.ToDateTime(rowStartTime).ToString("yyyy-MM-dd"));
                                                        DateTime rowEndDate = Convert.ToDateTime(Convert.ToDateTime(rowEndTime).ToString("yyyy-MM-dd"));
                                                        // Computed for each row but used only by the table
                                                        // name in the branch further down.
                                                        string rowCheckTime = rowStartDate.ToString("yyyyMMdd");




                                                        // An asset in progress is redone on its own row, and one whose end is at or past this table day has it already.
                                                        if ((endgetTime != getEndCheckDate) && ((endTime != oldStartTime)) && rowEndDate != oldStartTime && rowEndDate < endTime)
                                                        {
                                                            // Example: a row ending on D+1 is skipped for table
                                                            // D+1 and fetched into table D+2.
                                                            LogFileWrite("success3");

                                                            // endgetTime is the day before the table day, so
                                                            // table D+1 receives day D from 00:00:00 to
                                                            // 23:59:59.
                                                            DateTime todateTime = endgetTime;
                                                            string start = todateTime.ToString("yyyy-MM-dd") + " 00:00:00";
                                                            string end = todateTime.ToString("yyyy-MM-dd") + " 23:59:59";


                                                            ASCIIEncoding encoding = new ASCIIEncoding();
                                                            // make the request
                                                            string postData12 = "userName=" + Uri.EscapeDataString(globalClass.userName) + "&passCode=" + Uri.EscapeDataString(globalClass.password1) + "&apiKey=" + Uri.EscapeDataString(globalClass.apiKey) + "&assetCode=" + Uri.EscapeDataString(assetCode) + "&startdatetime=" + start + "&enddatetime=" + end + "&action=routeplayback";

                                                            byte[] data = encoding.GetBytes(postData12);

                                                            // set method as post
                                                            WebRequest req = WebRequest.Create(globalClass.apiUrl);
                                                            req.Method = "POST";

                                                            // set content type
                                                            req.ContentType = "application/x-www-form-urlencoded";

                                                            // set content length
                                                            req.ContentLength = data.Length;

                                                            // get stream data out of webrequest object
                                                            Stream newStream = req.GetRequestStream();
                                                            newStream.Write(data, 0, data.Length);
                                                            newStream.Close();

                                                            // get response from server and read data streaming out of it
                                                            WebResponse response = req.GetResponse();
                                                            newStream = response.GetResponseStream();
                                                            string responseString = "";

                                                            using (var reader = new StreamReader(newStream))
                                                            {
                                                                responseString = reader.ReadToEnd();

                                                            }
                                                            JObject json = JObject.Parse(responseString);


                                                            // A missing success value throws here, and the pass
                                                            // ends in the catch.
                                                            int success = (int)json["success"];
                                                            string message = (string)json["message"];
                                                            // The array is read before success is checked; when
                                                            // count is absent it is null, and that throws only
                                                            // in the 1001 branch, where Count is read.
                                                            JArray jsonArray = (JArray)json["count"];

                                                            // Only 1001 with points creates the table and
                                                            // inserts. 1001 with no points, 2002 and any other
                                                            // code all call update_olddatalog2 for the day, so
                                                            // the day is recorded either way.
                                                            if (success == 1001)
                                                            {
                                                                if (jsonArray.Count > 0)
                                                                {

                                                                    string createTableQuery = "";
                                                                    // Selects the database and creates the day's table
                                                                    // in one command; IF NOT EXISTS leaves an existing
                                                                    // table as it is, so a rerun for the same day does
                                                                    // not fail here.
                                                                    createTableQuery += "USE `syvonix4`;";
                                                                    createTableQuery = createTableQuery + "CREATE TABLE IF NOT EXISTS `PelbeTia_archived" + checkTimedb + "` (  `logID` int(10) NOT NULL AUTO_INCREMENT,  `logTime` datetime NOT NULL,  `assetCode` varchar(45) DEFAULT NULL,  `deviceTime` datetime NOT NULL,  `latitude` double DEFAULT NULL,  `latitudePole` char(1) DEFAULT 'N',  `longitude` double DEFAULT NULL,  `longitudePole` char(1) DEFAULT 'E',  `speedKPH` double DEFAULT NULL,  `heading` double DEFAULT NULL,  `batteryLevel` double DEFAULT NULL,  `mileAge` double NOT NULL DEFAULT '0',`assetName` varchar(32) DEFAULT NULL,`displayName` varchar(32) DEFAULT NULL,  `rawInputs` varchar(45) Default NULL,  PRIMARY KEY (`logID`)) ENGINE=MyISAM AUTO_INCREMENT=10 DEFAULT CHARSET=latin1;";

                                                                    // latitudePole and longitudePole are left out of the
                                                                    // insert below, so they take the defaults set in
                                                                    // this table definition.
                                                                    string MyConn = "server=localhost;database=syvonix4;uid=root;pwd=YOUR_DB_PASSWORD;";

                                                                    MySqlConnection conn = new MySqlConnection(MyConn);
                                                                    conn.Open();
                                                                    MySqlCommand cmd = new MySqlCommand(createTableQuery, conn);
                                                                    cmd.ExecuteNonQuery();
                                                                    cmd.Dispose();
                                                                    conn.Close();

                                                                    // Each point opens its own connection for its insert
                                                                    // into the table just created.
                                                                    for (int j = 0; j < jsonArray.Count; j++)
                                                                    {

                                                                        JObject ag = (JObject)jsonArray[j];




                                                                        string MyConn1 = "server=localhost;database=syvonix4;uid=root;pwd=YOUR_DB_PASSWORD;";

                                                                        MySqlConnection conn1 = new MySqlConnection(MyConn1);
                                                                        conn1.Open();
                                                                        string query = "insert into  PelbeTia_archived" + checkTimedb + "(logTime,assetCode,deviceTime,latitude,longitude,speedKPH,heading,batteryLevel,mileAge, assetName,displayName,rawInputs) values(@logTime,@assetCode,@deviceTime,@latitude,@longitude,@speedKPH,@heading,@batteryLevel,@mileAge,@assetName,@displayName,@rawInputs)";

                                                                        MySqlCommand cmd1 = new MySqlCommand(query, conn1);
                                                                        cmd1.Parameters.AddWithValue("@logTime", (string)ag["deviceTime"]);
                                                                        cmd1.Parameters.AddWithValue("@assetCode", assetCode);
                                                                        cmd1.Parameters.AddWithValue("@deviceTime", (string)ag["deviceTime"]);
                                                                        cmd1.Parameters.AddWithValue("@latitude", Convert.ToDouble((string)ag["latitude"], CultureInfo.InvariantCulture));
                                                                        cmd1.Parameters.AddWithValue("@longitude", Convert.ToDouble((string)ag["longitude"], CultureInfo.InvariantCulture));
                                                                        cmd1.Parameters.AddWithValue("@speedKPH", Convert.ToDouble((string)ag["speedKPH"], CultureInfo.InvariantCulture));
                                                                        cmd1.Parameters.AddWithValue("@heading", Convert.ToDouble((string)ag["heading"], CultureInfo.InvariantCulture));
                                                                        cmd1.Parameters.AddWithValue("@batteryLevel", Convert.ToDouble((string)ag["batteryLevel"], CultureInfo.InvariantCulture));
                                                                        cmd1.Parameters.AddWithValue("@mileAge", Convert.ToDouble((string)ag["mileAge"], CultureInfo.InvariantCulture));
                                                                        cmd1.Parameters.AddWithValue("@assetName", (string)ag["assetName"]);
                                                                        cmd1.Parameters.AddWithValue("@displayName", (string)ag["displayName"]);
                                                                        cmd1.Parameters.AddWithValue("@rawInputs", (string)ag["rawInputs"]);
                                                                        cmd1.ExecuteNonQuery();
                                                                        conn1.Close();


                                                                        // Here the table day endTime is passed as text, not
                                                                        // the fetched day endgetTime.
                                                                        module1Panel.module1.update_olddatalog(assetCode, Convert.ToDateTime((string)ag["deviceTime"]), endTime.ToString(), oldTime);


                                                                    }
                                                                    // Called once after all of this day's points for the
                                                                    // asset are stored.
                                                                    module1Panel.module1.update_olddatalog1(assetCode, endTime.ToString());

                                                                }
                                                                else
                                                                {
                                                                    // 1001 with no points still records the day, with
                                                                    // endTime text passed twice.
                                                                    module1Panel.module1.update_olddatalog2(assetCode, endTime.ToString(), endTime.ToString());
                                                                }
                                                            }
                                                            else if (success == 2002)
                                                            {
                                                                // 2002 is handled the same as the final else.
                                                                module1Panel.module1.update_olddatalog2(assetCode, endTime.ToString(), endTime.ToString());

                                                            }
                                                            else
                                                            {
                                                                module1Panel.module1.update_olddatalog2(assetCode, endTime.ToString(), endTime.ToString());

                                                            }
                                                        }
                                                        else if ((endTime == oldStartTime))
                                                        {

                                                            LogFileWrite("success4");

                                                            string deleteQuery = "DELETE FROM PelbeTia_archived" + rowCheckTime + " WHERE assetCode=@assetCode ;";
                                                            string MyConn1 = "server=localhost;database=syvonix4;uid=root;pwd=YOUR_DB_PASSWORD;";

                                                            MySqlConnection conn1 = new MySqlConnection(MyConn1);
                                                            conn1.Open();
                                                            MySqlCommand cmd1 = new MySqlCommand(deleteQuery, conn1);
                                                            cmd1.Parameters.AddWithValue("@assetCode", assetCode);
                                                            cmd1.ExecuteNonQuery();
                                                            cmd1.Dispose();
                                                            conn1.Close();




                                                            DateTime todateTime = rowStartDate.AddDays(-1);
                                                            string start = todateTime.ToString("yyyy-MM-dd") + " 00:00:00";
                                                            string end = todateTime.ToString("yyyy-MM-dd") + " 23:59:59";


                                                            ASCIIEncoding encoding = new ASCIIEncoding();
                                                            // make the request
                                                            string postData12 = "userName=" + Uri.EscapeDataString(globalClass.userName) + "&passCode=" + Uri.EscapeDataString(globalClass.password1) + "&apiKey=" + Uri.EscapeDataString(globalClass.apiKey) + "&assetCode=" + Uri.EscapeDataString(assetCode) + "&startdatetime=" + start + "&enddatetime=" + end + "&action=routeplayback";

                                                            byte[] data = encoding.GetBytes(postData12);

                                                            // set method as post
                                                            WebRequest req = WebRequest.Create(globalClass.apiUrl);
                                                            req.Method = "POST";

                                                            // set content type
                                                            req.ContentType = "application/x-www-form-urlencoded";

                                                            // set content length
                                                            req.ContentLength = data.Length;

                                                            // get stream data out of webrequest object
                                                            Stream newStream = req.GetRequestStream();
                                                            newStream.Write(data, 0, data.Length);
                                                            newStream.Close();

                                                            // get response from server and read data streaming out of it
                                                            WebResponse response = req.GetResponse();
                                                            newStream = response.GetResponseStream();
                                                            string responseString = "";

                                                            using (var reader = new StreamReader(newStream))
                                                            {
                                                                responseString = reader.ReadToEnd();

                                                            }
                                                            JObject json = JObject.Parse(responseString);
                                                            JArray jsonArray = (JArray)json["count"];

                                                            if (jsonArray.Count > 0)
                                                            {

                                                                for (int j = 0; j < jsonArray.Count; j++)
                                                                {

                                                                    JObject ag = (JObject)jsonArray[j];




                                                                    string MyConn2 = "server=localhost;database=syvonix4;uid=root;pwd=YOUR_DB_PASSWORD;";

                                                                    MySqlConnection conn2 = new MySqlConnection(MyConn2);
                                                                    conn2.Open();
                                                                    string query = "insert into  PelbeTia_archived" + rowCheckTime + "(logTime,assetCode,deviceTime,latitude,longitude,speedKPH,heading,batteryLevel,mileAge, assetName,displayName,rawInputs) values(@logTime,@assetCode,@deviceTime,@latitude,@longitude,@speedKPH,@heading,@batteryLevel,@mileAge,@assetName,@displayName,@rawInputs)";

                                                                    MySqlCommand cmd2 = new MySqlCommand(query, conn2);
                                                                    cmd2.Parameters.AddWithValue("@logTime", (string)ag["deviceTime"]);
                                                                    cmd2.Parameters.AddWithValue("@assetCode", assetCode);
                                                                    cmd2.Parameters.AddWithValue("@deviceTime", (string)ag["deviceTime"]);
                                                                    cmd2.Parameters.AddWithValue("@latitude", Convert.ToDouble((string)ag["latitude"], CultureInfo.InvariantCulture));
                                                                    cmd2.Parameters.AddWithValue("@longitude", Convert.ToDouble((string)ag["longitude"], CultureInfo.InvariantCulture));
                                                                    cmd2.Parameters.AddWithValue("@speedKPH", Convert.ToDouble((string)ag["speedKPH"], CultureInfo.InvariantCulture));
                                                                    cmd2.Parameters.AddWithValue("@heading", Convert.ToDouble((string)ag["heading"], CultureInfo.InvariantCulture));
                                                                    cmd2.Parameters.AddWithValue("@batteryLevel", Convert.ToDouble((string)ag["batteryLevel"], CultureInfo.InvariantCulture));
                                                                    cmd2.Parameters.AddWithValue("@mileAge", Convert.ToDouble((string)ag["mileAge"], CultureInfo.InvariantCulture));
                                                                    cmd2.Parameters.AddWithValue("@assetName", (string)ag["assetName"]);
                                                                    cmd2.Parameters.AddWithValue("@displayName", (string)ag["displayName"]);
                                                                    cmd2.Parameters.AddWithValue("@rawInputs", (string)ag["rawInputs"]);
                                                                    cmd2.ExecuteNonQuery();
                                                                    conn2.Close();


                                                                    module1Panel.module1.update_olddatalog(assetCode, Convert.ToDateTime((string)ag["deviceTime"]), endTime.ToString(), oldTime);


                                                                }
                                                                module1Panel.module1.update_olddatalog1(assetCode, endTime.ToString());

                                                            }
                                                            else
                                                            {
                                                                module1Panel.module1.update_olddatalog2(assetCode, endTime.ToString(), endTime.ToString());

                                                            }


                                                        }
                                                    }
                                                }



                                            }



                                        }
                                    }



                                }


                            }
                            else
                            {
                                // Reached when the key check returns any code other than 1002; no
                                // archive work is done in this pass.
                                Console.WriteLine("wrong information!");
                                Console.ReadLine();

                            }
                        }
                        else
                        {
                            // Reached when the ping does not succeed; the pass ends without
                            // touching the database.
                            Console.WriteLine("Please check internet connection!");
                            Console.ReadLine();

                        }




                    }
                    catch (Exception ex)
                    {
                        // Only the message is kept, with no stack; the while loop then starts a
                        // new pass from the login query.
                        LogFileWrite(ex.Message);
                    }

                    
                }
            }

        }

        /// <summary>
        /// DoWork only ends if an exception escapes its catch, such as one from the profileID
        /// conversion or from LogFileWrite, so only then does this run.
        /// </summary>
        public static void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            
          
        }
        /// <summary>
        /// Nothing in DoWork calls ReportProgress, so this is never raised.
        /// </summary>
        public static void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
           
           
            
        }
        /// <summary>
        /// Appends one line to C:\LogError\ProgramLog1- plus today's yyyyMMdd and .txt, creating
        /// the folder and file as needed. It has no catch, so a failed write reaches the caller.
        /// </summary>
        public static void LogFileWrite(string message)
        {
            FileStream fileStream = null;
            StreamWriter streamWriter = null;

            try
            {
                string logFilePath = @"C:\LogError\";
                // The date in the name is taken from today on each call, so lines written after
                // midnight go to the next day's file.
                logFilePath = logFilePath + "ProgramLog1-" + System.DateTime.Today.ToString("yyyyMMdd") + ".txt";

                if (!logFilePath.Equals(""))
                {
                    FileInfo logFileInfo = new FileInfo(logFilePath);
                    DirectoryInfo logDirInfo = new DirectoryInfo(logFileInfo.DirectoryName);
                    
                    if (!logDirInfo.Exists) logDirInfo.Create();

                    // A missing file is created. An existing one is opened in Append mode, so
                    // earlier lines stay.
                    if (!logFileInfo.Exists)
                    {
                        fileStream = logFileInfo.Create();
                    }
                    else
                    {
                        fileStream = new FileStream(logFilePath, FileMode.Append);
                    }
                    streamWriter = new StreamWriter(fileStream);
                    streamWriter.WriteLine(message);
                }
            }
            finally
            {
                // Closing the writer also closes the stream. The later Close on fileStream then
                // does nothing and only matters when the writer was never made.
                if (streamWriter != null) streamWriter.Close();
                if (fileStream != null) fileStream.Close();
            }
        }

    }
}
