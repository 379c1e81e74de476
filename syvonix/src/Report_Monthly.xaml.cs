/*
 * Builds a per-day trip report for one device over a chosen date range and shows it in a grid. The
 * constructor fills the device combo from a local device list. A submit click loads stored login
 * values into globalClass and posts a form-encoded request to the API with the selected asset code
 * and dates. It reads the JSON response's data array and reverse-geocodes each entry's start, end
 * and top-speed points with three blocking HTTP calls. The rows go into a list that is reused
 * across clicks and bound to the grid at the end.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Linq;
using System.Net;
using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Data;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Type = System.Type;

using MySql.Data.MySqlClient;
using syvonix;


namespace syvoNix
{
    public partial class Report_Monthly : UserControl
    {
        /// <summary>
        /// InitializeComponent has to run first, because bindDeviceName fills cmbDeviceList, which
        /// is created from the XAML.
        /// </summary>
        public Report_Monthly()
        {

            InitializeComponent();
            bindDeviceName();
        }

        /// <summary>
        /// Holds the device list whose DefaultView backs the combo, so it stays referenced for as
        /// long as the combo shows it.
        /// </summary>
        DataTable dt;

        module1Panel.module1 module = new module1Panel.module1();
        DataTable dt1;
        DataTable dt2;
        DataTable dt3;

        /// <summary>
        /// One grid row per day entry returned by the service: its coordinates, times, top speed
        /// and distance, plus the three resolved place names.
        /// </summary>
        public class monthlyReportList
        {
            public string assetCode { get; set; }
            public string assetName { get; set; }
            public double startLatitude { get; set; }
            public double endLatitude { get; set; }
            public double startLongitude { get; set; }
            public double endLongitude { get; set; }
            public string startDeviceTime { get; set; }
            public string endDeviceTime { get; set; }
            public double maxSpeed { get; set; }
            public DateTime maxSpeedDateTime { get; set; }
            public double maxSpeedLatitude { get; set; }
            public double maxSpeedLongitude { get; set; }
            public double distance { get; set; }
            public string reportDate { get; set; }
            public string startLocation { get; set; }
            public string endLocation { get; set; }
            public string Location { get; set; }
        }
        /// <summary>
        /// Kept as a field and cleared on each submit, so the grid shows only the latest request's
        /// rows.
        /// </summary>
        List<monthlyReportList> monthlyReport = new List<monthlyReportList>();



        public void bindDeviceName()
        {
            dt = module.selectDeviceList();
            if (dt.Rows.Count > 0)
            {
                cmbDeviceList.ItemsSource = dt.DefaultView;
                cmbDeviceList.DisplayMemberPath = "assetName";
                cmbDeviceList.SelectedValuePath = "assetCode";
                // Preselects the first device so that a submit without touching the combo still
                // has an asset. With no rows the combo stays empty.
                cmbDeviceList.SelectedItem = dt.DefaultView[0];
            }

        }


        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            Grd_Monthly_Report.Visibility = Visibility.Visible;
            monthlyReport.Clear();
            // Unbinding here lets the final assignment of the same list instance take effect.
            // Setting ItemsSource to the reference it already holds would not make the grid
            // re-read the list.
            Grd_Monthly_Report.ItemsSource = null;

            // An empty picker stops here with a message, before any request is sent.
            if (string.IsNullOrEmpty(dtpFrom.Text) || string.IsNullOrEmpty(dtpTo.Text))
            {
                System.Windows.MessageBox.Show("please enter the correct information!");
                return;
            }
            // The picker text is parsed with the current culture, and the yyyy-MM-dd formatting
            // keeps only the day, so any time the pickers show is not sent.
            DateTime fromdt = Convert.ToDateTime(dtpFrom.Text);
            DateTime todt = Convert.ToDateTime(dtpTo.Text);
            string fsDate = fromdt.ToString("yyyy-MM-dd");
            string tsDate = todt.ToString("yyyy-MM-dd");

            string startDateTime = fsDate;
            string endDateTime = tsDate;

            string asset = "";
            string assetname = "";

            string location = "";
            string startLocation = "";
            string endLocation = "";


            // Only the first row is read. If the table is empty, globalClass keeps whatever values
            // it already had. A profileID that is not numeric throws here.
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
            // With nothing selected, SelectedValue is null and Convert.ToString gives an empty
            // string, which is then sent as the asset code.
            asset = Convert.ToString(cmbDeviceList.SelectedValue);
            // Every grid row takes the asset code and name of the device selected in the combo,
            // the same one that goes into the request.
            assetname = cmbDeviceList.Text;

            ASCIIEncoding encoding = new ASCIIEncoding();
            // Every value is percent-escaped except the dates, which are already plain yyyy-MM-dd.
            // Because of that escaping the body is pure ASCII, so the ASCII encoding below loses
            // no characters.
            string postData = "userName=" + Uri.EscapeDataString(globalClass.userName) + "&passCode=" + Uri.EscapeDataString(globalClass.password1) + "&apiKey=" + Uri.EscapeDataString(globalClass.apiKey) + "&assetCode=" + Uri.EscapeDataString(asset) + "&startdatetime=" + startDateTime + "&enddatetime=" + endDateTime + "&action=GetDailyReportsByDateNew";
            byte[] data = encoding.GetBytes(postData);

            // Prepare web request...
            WebRequest myRequest = WebRequest.Create(globalClass.apiUrl);
            myRequest.Method = "POST";
            myRequest.ContentType = "application/x-www-form-urlencoded";
            // The length must be set before the request stream is opened, and it matches the byte
            // count written next.
            myRequest.ContentLength = data.Length;
            Stream newStream = myRequest.GetRequestStream();
            newStream.Write(data, 0, data.Length);
            newStream.Close();

            // The call blocks the UI thread until the reply arrives, and a non-success status
            // surfaces as a WebException.
            WebResponse myResponse = myRequest.GetResponse();
            newStream = myResponse.GetResponseStream();
            string result = "";
            using (StreamReader reader = new StreamReader(newStream))
            {
                result = reader.ReadToEnd();
            }

            JObject obj = JObject.Parse(result);

            // A missing data array gives null, so the loop is skipped and the grid is bound to an
            // empty list. A missing response object throws on the second index.
            JArray items = (JArray)obj["response"]["data"];
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    JObject masReport = (JObject)items[i];

                    // The coordinates go into the URL as the service wrote them, with a dot
                    // whatever the culture.
                    string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + (string)masReport["startLatitude"] + "," + (string)masReport["startLongitude"] + "&sensor=false";
                    string locationString = new WebClient().DownloadString(url);
                    XDocument loaded = XDocument.Parse(locationString);

                    // Only the first formatted_address is used, through the text of its first
                    // child node. If a reply has none, startLocation keeps the previous entry's
                    // address, or an empty string for the first entry.
                    foreach (XElement element in loaded.Descendants("formatted_address"))
                    {
                        startLocation = Convert.ToString(element.FirstNode);
                        break;
                    }

                    string url1 = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + (string)masReport["endLatitude"] + "," + (string)masReport["endLongitude"] + "&sensor=false";
                    string locationString1 = new WebClient().DownloadString(url1);
                    XDocument loaded1 = XDocument.Parse(locationString1);

                    foreach (XElement element in loaded1.Descendants("formatted_address"))
                    {
                        endLocation = Convert.ToString(element.FirstNode);
                        break;
                    }

                    string url2 = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + (string)masReport["maxSpeedLatitude"] + "," + (string)masReport["maxSpeedLongitude"] + "&sensor=false";
                    string locationString2 = new WebClient().DownloadString(url2);
                    XDocument loaded2 = XDocument.Parse(locationString2);

                    foreach (XElement element in loaded2.Descendants("formatted_address"))
                    {
                        location = Convert.ToString(element.FirstNode);
                        break;
                    }

                    // Numbers are parsed with the invariant culture, so "12.5" reads as twelve and
                    // a half under any locale. A missing field gives 0. The two date fields use
                    // the current culture, with a missing one giving DateTime.MinValue. reportDate
                    // is cut back to its day.
                    monthlyReport.Add(new monthlyReportList
                    {
                        assetCode = asset,
                        assetName = assetname,
                        startLatitude = Convert.ToDouble((string)masReport["startLatitude"], CultureInfo.InvariantCulture),
                        startLongitude = Convert.ToDouble((string)masReport["startLongitude"], CultureInfo.InvariantCulture),
                        endLatitude = Convert.ToDouble((string)masReport["endLatitude"], CultureInfo.InvariantCulture),
                        endLongitude = Convert.ToDouble((string)masReport["endLongitude"], CultureInfo.InvariantCulture),
                        startDeviceTime = (string)masReport["startDeviceTime"],
                        endDeviceTime = (string)masReport["endDeviceTime"],
                        maxSpeed = Convert.ToDouble((string)masReport["maxSpeed"], CultureInfo.InvariantCulture),
                        maxSpeedDateTime = Convert.ToDateTime((string)masReport["maxSpeedDateTime"]),
                        maxSpeedLatitude = Convert.ToDouble((string)masReport["maxSpeedLatitude"], CultureInfo.InvariantCulture),
                        maxSpeedLongitude = Convert.ToDouble((string)masReport["maxSpeedLongitude"], CultureInfo.InvariantCulture),
                        distance = Convert.ToDouble((string)masReport["distance"], CultureInfo.InvariantCulture),
                        reportDate = Convert.ToDateTime((string)masReport["reportDate"]).ToString("yyyy-MM-dd"),
                        startLocation = startLocation,
                        endLocation = endLocation,
                        Location = location

                    });




                }
            }

            // Bound only after every entry has been geocoded, so the grid stays empty until the
            // whole loop is done.
            Grd_Monthly_Report.ItemsSource = monthlyReport;
        }

        private void cmbDeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

    }



}
