/*
 * Signs in the user by reading the entered host, user name, password and API key, then importing
 * that account's assets and device logs into local storage. The Next button starts a background
 * worker, but its whole body is marshalled back to the UI thread through the dispatcher. The steps
 * run in order: copy the inputs into globalClass, ping globalClass.pingHost, have gdata check the
 * key, save a profile through module, then import assets and per-asset event logs. Each step runs
 * only if the one before it succeeded. Otherwise a message box reports the failure. The other
 * buttons close this window or open an information dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Net.NetworkInformation;
using Newtonsoft.Json;
using System.Security.Principal;
using getDataPanel;
using System.ComponentModel;
using System.Threading;
using Newtonsoft.Json.Linq;
using module1Panel;
using MySql.Data.MySqlClient;
using System.Data.SqlClient;
using Forms = System.Windows.Forms;


namespace syvonix
{
    /// <summary>
    /// Interaction logic for superLogin.xaml
    /// </summary>
    public partial class superLogin : System.Windows.Window
    {
        /// <summary>
        /// Request shape whose JsonProperty names match the property names exactly, so serialized
        /// keys keep this camel casing.
        /// </summary>
        public class userKey
        {
            [JsonProperty(PropertyName = "userName")]
            public string userName { get; set; }
            [JsonProperty(PropertyName = "passCode")]
            public string passCode { get; set; }
            [JsonProperty(PropertyName = "apiKey")]
            public string apiKey { get; set;}
            [JsonProperty(PropertyName = "action")]
            public string action { get; set; }
            [JsonProperty(PropertyName = "hostName")]
            public string hostName { get; set; }
            [JsonProperty(PropertyName = "assetCode")]
            public string assetCode { get; set; }
        }
        /// <summary>
        /// Response of the key check; success carries a status code as a string, which is compared
        /// against "1002" below.
        /// </summary>
        public class result
        {
            public string success { get; set; }
            public string message { get; set; }
        }
        public class Account_Asset
        {
            public string assetName { get; set;}
            public string assetCode { get; set; }
        }

        /// <summary>
        /// Asset list response; if data is missing it deserializes as null, the Count access below
        /// throws, and the outer catch shows that exception's message.
        /// </summary>
        public class total_Asset
        {
            public string message { get; set; }
            public List<Account_Asset> data { get; set; }
        }
        
        /// <summary>
        /// Field names mirror the keys read from each per-asset log object, although the import
        /// below reads them through JObject rather than this type.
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
        /// Only DoWork is wired, so the progress and cancellation support enabled in the
        /// constructor has no handler attached.
        /// </summary>
        private BackgroundWorker bw = new BackgroundWorker();
        DataTable dt;
        DataTable dt1;
        module1 module = new module1();
        getData gdata = new getData();

        int parentID = 0;
        int returnIntVal;
        /// <summary>
        /// DoEvents pumps pending Windows Forms messages so the focus request on the host box is
        /// processed before the worker is configured.
        /// </summary>
        public superLogin()
        {
            InitializeComponent();
            txtHostName.Focus();
            Forms.Application.DoEvents();
            bw.WorkerReportsProgress = true;
            bw.WorkerSupportsCancellation = true;
            bw.DoWork += new DoWorkEventHandler(bw_DoWork);
        }
        /// <summary>
        /// Dispatcher.Invoke runs the body on the UI thread, so it can read the text boxes and show
        /// message boxes. The worker thread stays blocked until the body finishes. Any exception is
        /// shown by the outer catch and does not reach the worker.
        /// </summary>
        void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            Dispatcher.Invoke(() =>
            {
                try{
                BackgroundWorker worker = sender as BackgroundWorker;
                    // The credentials go into globalClass before any check, presumably for gdata
                    // to read, so they stay set even when the login later fails.
                    globalClass.userName = this.txtUserName.Text;
                    globalClass.password1 = this.txtPassword.Password;
                    globalClass.hostName = this.txtHostName.Text;
                    globalClass.apiKey = this.txtApikey.Text;
                    try
                    {
                        // The ping sends a 32-byte zeroed buffer with a 1000 ms timeout. A timeout
                        // returns a non-Success status, while an unresolvable host throws and ends
                        // up in the message box.
                        Ping pingSender = new Ping();
                        string host = globalClass.pingHost;
                        byte[] buffer = new byte[32];
                        int timeout = 1000;
                        PingOptions pingOptions = new PingOptions();
                        PingReply reply = pingSender.Send(host, timeout, buffer, pingOptions);
                        if (reply.Status == IPStatus.Success)
                        {

                            // The key check only counts as valid when success is exactly "1002";
                            // any other value, including a null success, falls through to "wrong
                            // information!".
                            string resultCheckKeyString = gdata.check_valid_key();
                            var resultCheckKey = Newtonsoft.Json.JsonConvert.DeserializeObject<result>(resultCheckKeyString);
                            string returnFlag1 = resultCheckKey.success;
                            if (returnFlag1== "1002")
                            {
                                // The profile is stored with both timestamps set to now; asset
                                // import happens only when this insert reports true.
                                bool insertFlag_profile = module.insertprofileAccount(this.txtUserName.Text, this.txtPassword.Password, this.txtHostName.Text, this.txtApikey.Text, DateTime.Now, DateTime.Now);
                                if (insertFlag_profile == true)
                                {
                                    //Get assets function
                                    string resultAssetString = gdata.Get_All_asset();
                                    var resultAsset = Newtonsoft.Json.JsonConvert.DeserializeObject<total_Asset>(resultAssetString);
                                    
                                    //loop insert of asset
                                    for (int i = 0; i < resultAsset.data.Count; i++)
                                    {
                                        // The three dependent rows are created only when
                                        // insertAsset returns true. The old-data row starts at
                                        // "1000-01-01 00:00:00" with today's date in yyyy-MM-dd
                                        // form twice, for example "2024-05-01".
                                        var returnFlag_asset = module.insertAsset(resultAsset.data[i].assetName, resultAsset.data[i].assetCode);
                                        if (returnFlag_asset == true)
                                        {
                                            module.insertAccountDevice(resultAsset.data[i].assetCode, 10, 300, 1800, resultAsset.data[i].assetName);
                                            module.insert_currentlog(resultAsset.data[i].assetCode, "New", "New", resultAsset.data[i].assetName);
                                            module.insert_olddatalog(resultAsset.data[i].assetCode, "1000-01-01 00:00:00", DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("yyyy-MM-dd"), resultAsset.data[i].assetName);
                                        }
                                    }

                                    //get device log
                                    string resultlogstring = gdata.Get_Devicecurrenteventlog();

                                    string assetcode = "";
                                    string assetName = "";
                                    string rawInputs = "";
                                  
                                    // The log response is an object keyed by asset code, each
                                    // value being an array of log objects with string fields.
                                    JObject json = JObject.Parse(resultlogstring);

                                    // This reads every asset in the local table, not only those
                                    // imported above; a stored asset code the response has no
                                    // array for is skipped.
                                    DataTable dt = module.SelectAllAssets();
                                    // With no stored assets, the window stays visible and asks for
                                    // correct information, even though the profile was already
                                    // inserted.
                                    if (dt.Rows.Count > 0)
                                    {
                                        for (int i = 0; i < dt.Rows.Count; i++)
                                        {
                                            assetcode = dt.Rows[i]["assetCode"].ToString();
                                            assetName = dt.Rows[i]["assetName"].ToString();
                                            // Indexing a missing key yields null, which the loop
                                            // condition treats as zero records. A value that is
                                            // present but not an array makes the cast throw.
                                            JArray retArr = (JArray)json[assetcode];
                                            for (int j = 0; retArr != null && j < retArr.Count; j++)
                                            {
                                                // Numbers parse with the invariant culture, so
                                                // "12.5" means twelve and a half on any locale,
                                                // while deviceTime parses with the current culture.
                                                JObject obj = (JObject)retArr[j];
                                                //insert device log to DB
                                                var insertFlag_devicecurrenteventlog = module.insertlog_devicecurrenteventlog(Convert.ToDateTime((string)obj["deviceTime"]), assetcode, Convert.ToDateTime((string)obj["deviceTime"]), Convert.ToDouble((string)obj["latitude"], CultureInfo.InvariantCulture), Convert.ToDouble((string)obj["longitude"], CultureInfo.InvariantCulture), Convert.ToDouble((string)obj["speedKPH"], CultureInfo.InvariantCulture), Convert.ToDouble((string)obj["heading"], CultureInfo.InvariantCulture), Convert.ToDouble((string)obj["batteryLevel"], CultureInfo.InvariantCulture), Convert.ToDouble((string)obj["mileAge"], CultureInfo.InvariantCulture), DateTime.Now, (string)obj["rawInputs"]);
                                                // The current-log row is updated only when the
                                                // current-event insert succeeds, keeping it pointed
                                                // at the last stored record.
                                                if (insertFlag_devicecurrenteventlog == true)
                                                {
                                                    module.update_currentlog(assetcode, (string)obj["deviceTime"], DateTime.Now.ToString(), assetName);
                                                }
                                                // Every record is also written to the general event
                                                // log whether or not the insert above succeeded. The
                                                // local rawInputs here stays an empty string next to
                                                // the record's own rawInputs.
                                                module.insertlog_deviceeventlog(Convert.ToDateTime((string)obj["deviceTime"]), assetcode, Convert.ToDateTime((string)obj["deviceTime"]), Convert.ToDouble((string)obj["latitude"], CultureInfo.InvariantCulture), Convert.ToDouble((string)obj["longitude"], CultureInfo.InvariantCulture), Convert.ToDouble((string)obj["speedKPH"], CultureInfo.InvariantCulture), Convert.ToDouble((string)obj["heading"], CultureInfo.InvariantCulture), Convert.ToDouble((string)obj["batteryLevel"], CultureInfo.InvariantCulture), Convert.ToDouble((string)obj["mileAge"], CultureInfo.InvariantCulture), rawInputs, DateTime.Now, (string)obj["rawInputs"]);
                                            }
                                        }
                                        // The window hides only after every stored asset has been
                                        // processed; earlier failures leave it shown.
                                        this.Hide();
                                    }
                                    else
                                    {
                                        MessageBox.Show("please enter the correct information!");
                                    }
                                    
                                }
                                else
                                {
                                    MessageBox.Show("does not insert successfully!");
                                }
                            }
                            else
                            {
                                MessageBox.Show("wrong information!");
                            }
                            // Both sleeps run inside the dispatcher call, so they pause the UI
                            // thread: 100 ms after the key-check branch and 500 ms after the ping
                            // branch.
                            Thread.Sleep(100);
                        }
                        else
                        {
                            MessageBox.Show("Please check internet connection!");
                        }
                        Thread.Sleep(500);
                    }
                    catch (Exception ex) { throw ex; }
                }
                catch (Exception ex) { MessageBox.Show(ex.Message); }

            });
        }
        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The worker starts only if it is idle, but this window is hidden and the login dialog
        /// opened either way. The worker's dispatcher work runs inside that dialog's modal message
        /// loop.
        /// </summary>
        private void btn_Next_Click(object sender, RoutedEventArgs e)
        {
            if (bw.IsBusy != true)
            {
                bw.RunWorkerAsync();
            }
            this.Hide();
            login loginpage = new login();
            loginpage.ShowDialog();
        }

        private void txtHostName_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The information dialog opens modally on top, and this window stays open behind it.
        /// </summary>
        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            information info = new information();
            info.ShowDialog();
        }
 
    }
}
