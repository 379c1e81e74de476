/*
 * Builds a per-asset daily trip summary and shows it in Grd_Daily_Report. On submit the picked day
 * is joined with the from and to times, the stored login row is copied into globalClass, and each
 * stored asset gets its own form POST to globalClass.apiUrl. Each record in the JSON reply's
 * response.data array becomes one Class_daily_Report, after its start, end and max-speed points
 * are turned into addresses through the Google geocoding XML service. The dailyreport list is
 * shared across clicks, so it is emptied at the start of every run and bound to the grid only at
 * the end.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace syvonix
{
    /// <summary>
    /// Interaction logic for Report_Daily.xaml
    /// </summary>
    public partial class Report_Daily : UserControl
    {
        /// <summary>
        /// Supplies both the stored login row (loginUser1) and the asset table (SelectAllAssets)
        /// that btnSubmit_Click reads.
        /// </summary>
        private module1Panel.module1 module = new module1Panel.module1();
        private DataTable dt;
        private DataTable dt1;
        private DataTable dt2;
        private DataTable dt3;

        /// <summary>
        /// Holds the rows of the current run only, because btnSubmit_Click clears it before
        /// fetching and rebinds it after.
        /// </summary>
        List<Class_daily_Report> dailyreport = new List<Class_daily_Report>();

        /// <summary>
        /// One grid row per record returned by the API for an asset. Numbers are parsed with the
        /// invariant culture and dates with the current culture. The three location strings stay
        /// empty when a geocode lookup fails or returns no formatted_address.
        /// </summary>
        public class Class_daily_Report
        {
            public string assetCode {get; set;}
            public string assetName { get; set; }
            public double startLatitude { get; set; }
            public double endLatitude { get; set; }
            public double startLongitude { get; set; }
            public double endLongitude { get; set; }
            public DateTime startDeviceTime { get; set; }
            public DateTime endDeviceTime { get; set; }
            public double maxSpeed { get; set; }
            public DateTime maxSpeedDateTime { get; set; }
            public double maxSpeedLatitude { get; set; }
            public double maxSpeedLongitude { get; set; }
            public double distance { get; set; }
            public DateTime reportDate { get; set; }
            public string startLocation { get; set; }
            public string endLocation { get; set; }
            public string Location { get; set; }
        }

        public Report_Daily()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Runs the whole report synchronously on the UI thread. That means one API call per asset
        /// plus three geocode calls per returned record, all made before the grid is rebound.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            
            Grd_Daily_Report.Visibility = Visibility.Visible;
            dailyreport.Clear();
            // List<T> raises no change notifications. Detaching the source here and assigning the
            // list again at the end makes the grid re-read the rows.
            Grd_Daily_Report.ItemsSource = null;

            dtpFrom.DefaultValue = DateTime.Now;

            // Only the time of day is used from each picker. A null Value converts to
            // DateTime.MinValue, which gives "00:00:00".
            DateTime date_time = Convert.ToDateTime(tpFrom.Value);
            DateTime date_time1 = Convert.ToDateTime(tpTo.Value);

            string f_time = date_time.ToString("HH:mm:ss");
            string t_time = date_time1.ToString("HH:mm:ss");

            // An empty date picker stops here with a message.
            if (string.IsNullOrEmpty(dtpFrom.Text))
            {
                System.Windows.MessageBox.Show("please enter the correct information!");
                return;
            }
            DateTime date1 = Convert.ToDateTime(dtpFrom.Text);
            string from = date1.ToString("yyyy-MM-dd");

            // Both ends share the date from dtpFrom, so the window never crosses midnight. For
            // example, a picked day plus 08:30 and 18:00 sends "yyyy-MM-dd 08:30:00" and
            // "yyyy-MM-dd 18:00:00". A to-time earlier than the from-time makes the end come
            // before the start.
            string utc_started_time = from + " " + f_time;

            string utc_ended_time = from + " " + t_time;

            string start_Loc = "";
            string end_Loc = "";
            String loc = "";




            // The credentials must be in globalClass before any request is built. If no row comes
            // back, globalClass keeps whatever values it already held.
            dt2 = module.loginUser1();
            if (dt2.Rows.Count > 0)
            {
                globalClass.apiKey = dt2.Rows[0]["apiKey"].ToString();
                globalClass.userName = dt2.Rows[0]["userName"].ToString();
                globalClass.password1 = dt2.Rows[0]["password"].ToString();
                globalClass.hostName = dt2.Rows[0]["host_Name"].ToString();
                globalClass.userID = Convert.ToInt32(dt2.Rows[0]["profileID"].ToString());
            }


            dt3 = module.SelectAllAssets();

            if (dt3.Rows.Count > 0)
            {
                // Each asset is queried on its own, so one asset's failure does not stop the
                // others.
                for (int i = 0; i < dt3.Rows.Count; i++)
                {
                    string device_ID = dt3.Rows[i]["assetCode"].ToString();
                    string name = dt3.Rows[i]["assetName"].ToString();


                    ASCIIEncoding encoding = new ASCIIEncoding();

                    // The asset code and credentials are percent-escaped. The whole form is then
                    // sent as one ASCII body.
                    string postData = "userName=" + Uri.EscapeDataString(globalClass.userName) + "&passCode=" + Uri.EscapeDataString(globalClass.password1) + "&apiKey=" + Uri.EscapeDataString(globalClass.apiKey) + "&assetCode=" + Uri.EscapeDataString(device_ID) + "&startdatetime=" + utc_started_time + "&enddatetime=" + utc_ended_time + "&action=GetDailyReportsByDateNew";
    
                    byte[] data = encoding.GetBytes(postData);

                    WebRequest request = WebRequest.Create(globalClass.apiUrl);
                    request.Method = "POST";
                    request.ContentType = "application/x-www-form-urlencoded";
                    // ContentLength must equal the byte count written below, or the request fails.
                    request.ContentLength = data.Length;
                    Stream stream;
                    WebResponse response;
                    try
                    {
                        // A WebException here covers failing to connect or send, and also a
                        // non-success HTTP status raised by GetResponse.
                        stream = request.GetRequestStream();
                        stream.Write(data, 0, data.Length);
                        stream.Close();

                        response = request.GetResponse();
                    }
                    catch (WebException)
                    {
                        // This asset's summary cannot be fetched; the other assets are still reported.
                        continue;
                    }
                    stream = response.GetResponseStream();

                    string responsefromserver = "";
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        responsefromserver = reader.ReadToEnd();
                    }


                    // Rows come only from a body shaped like {"response":{"data":[...]}}. A null
                    // or empty data array adds nothing for this asset.
                    JObject o = JObject.Parse(responsefromserver);
                    JArray items = (JArray)o["response"]["data"];
                    if (items != null && items.Count > 0)
                    {
                        for (int y = 0; y < items.Count; y++)
                        {


                            JObject json = (JObject)items[y];

                            // The coordinates are inserted exactly as the API sent them. start_Loc
                            // is reset before each lookup so an address cannot carry over from the
                            // previous record when this lookup fails.
                            string getstartlocation = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + (string)json["startLatitude"] + "," + (string)json["startLongitude"] + "&sensor=false";
                            var webClientstart = new WebClient();
                            start_Loc = "";
                            try
                            {
                                var resultstart = webClientstart.DownloadString(getstartlocation);
                                var xdoc4start = XDocument.Parse(resultstart);

                                // Only the first formatted_address is kept. FirstNode + "" turns
                                // its text node into a string.
                                foreach (XElement xel1 in xdoc4start.Descendants("formatted_address"))
                                {
                                    start_Loc = xel1.FirstNode + "";
                                    break;
                                }
                            }
                            catch (WebException) { }

                            // Same lookup as for the start point, applied to the end coordinates.
                            string getendlocation = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + (string)json["endLatitude"] + "," + (string)json["endLongitude"] + "&sensor=false";
                            var webClientend = new WebClient();
                            end_Loc = "";
                            try
                            {
                                var resultend = webClientend.DownloadString(getendlocation);
                                var xdoc4end = XDocument.Parse(resultend);

                                foreach (XElement xel1 in xdoc4end.Descendants("formatted_address"))
                                {
                                    end_Loc = xel1.FirstNode + "";
                                    break;
                                }
                            }
                            catch (WebException) { }

                            // Same lookup again, for the point where the maximum speed was
                            // reached.
                            string getlocation = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + (string)json["maxSpeedLatitude"] + "," + (string)json["maxSpeedLongitude"] + "&sensor=false";
                            var webClient = new WebClient();
                            loc = "";
                            try
                            {
                                var result = webClient.DownloadString(getlocation);
                                var xdoc4 = XDocument.Parse(result);

                                foreach (XElement xel1 in xdoc4.Descendants("formatted_address"))
                                {
                                    loc = xel1.FirstNode + "";
                                    break;
                                }
                            }
                            catch (WebException) { }

                            // The invariant culture lets a value such as "12.97" parse the same
                            // way on any system locale. The date fields depend on the machine's
                            // culture settings.
                            dailyreport.Add(new Class_daily_Report
                            {
                                assetCode = dt3.Rows[i]["assetCode"].ToString(),
                                assetName = dt3.Rows[i]["assetName"].ToString(),
                                startLatitude = Convert.ToDouble((string)json["startLatitude"], CultureInfo.InvariantCulture),
                                startLongitude = Convert.ToDouble((string)json["startLongitude"], CultureInfo.InvariantCulture),
                                endLatitude = Convert.ToDouble((string)json["endLatitude"], CultureInfo.InvariantCulture),
                                endLongitude = Convert.ToDouble((string)json["endLongitude"], CultureInfo.InvariantCulture),
                                startDeviceTime = Convert.ToDateTime((string)json["startDeviceTime"]),
                                endDeviceTime = Convert.ToDateTime((string)json["endDeviceTime"]),
                                maxSpeed = Convert.ToDouble((string)json["maxSpeed"], CultureInfo.InvariantCulture),
                                maxSpeedDateTime = Convert.ToDateTime((string)json["maxSpeedDateTime"]),
                                maxSpeedLatitude = Convert.ToDouble((string)json["maxSpeedLatitude"], CultureInfo.InvariantCulture),
                                maxSpeedLongitude = Convert.ToDouble((string)json["maxSpeedLongitude"], CultureInfo.InvariantCulture),
                                distance = Convert.ToDouble((string)json["distance"], CultureInfo.InvariantCulture),
                                reportDate = Convert.ToDateTime((string)json["reportDate"]),
                                startLocation = start_Loc,
                                endLocation = end_Loc,
                                Location = loc
                            });
                        }

                    }
                }
            }


            // The list is bound only after all assets are processed, so the grid shows nothing new
            // until the slowest request has finished.
            Grd_Daily_Report.ItemsSource = dailyreport;
            
        }
    }

}
