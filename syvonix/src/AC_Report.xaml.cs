/*
 * Lists, for one chosen device and a run of days, the periods when the second character of a
 * reading's rawInputs was "1", with start and stop times, duration and reverse-geocoded addresses.
 * On load the device combo box is filled from the device list. On submit one day's readings are
 * queried at a time and walked in the order they are returned, through an open/close state held in
 * two flags that carries over from day to day. Each opening and closing row triggers an HTTP
 * geocode lookup, and each closed period adds one record. After each day that returned rows, the
 * grid is rebound to a copy of the accumulated list, and a period still open at the end of the
 * range is not listed.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using sysIO = System.IO;
using System.Xml.Linq;
using System.Net;
using module1Panel;

namespace syvonix
{
    /// <summary>
    /// Interaction logic for AC_Report.xaml
    /// </summary>
    public partial class AC_Report : UserControl
    {
        /// <summary>
        /// Supplies both queries this control runs: the device list for the combo box and each
        /// day's readings for one asset code.
        /// </summary>
        module1 module = new module1();
        /// <summary>
        /// One grid row per closed period. Only startTime, endTime, startLocation, endLocation,
        /// startAddress, stopAddress, assetCode and totalDuration are filled by btnSubmit_Click,
        /// and the other properties stay null. All values are strings copied from query rows or
        /// built from them.
        /// </summary>
        public class Class_AC_Report
        {
            public string assetName { get; set; }
            public string assetCode { get; set; }
            public string deviceTime { get; set; }
            public string latitude { get; set; }
            public string longitude { get; set; }
            public string startTime { get; set; }
            public string endTime { get; set; }
            public string timeDiff { get; set; }
            public string totalDuration { get; set; }
            public string startLocation { get; set; }
            public string endLocation { get; set; }
            public string startAddress { get; set; }
            public string stopAddress { get; set; }
            public string power { get; set; }
            public string status { get; set; }
        }

        /// <summary>
        /// Periods collected across every queried day of one submit; it is emptied at the start of
        /// each submit, so results never mix between runs.
        /// </summary>
        List<Class_AC_Report> acReport = new List<Class_AC_Report>();
        DataTable dt;
        /// <summary>
        /// Holds only the day currently being processed and is replaced by the next day's query.
        /// </summary>
        DataTable dt1;

        public AC_Report()
        {
            InitializeComponent();
            bindDeviceName();
        }
        /// <summary>
        /// Binds the combo so that the visible text is assetName and SelectedValue is assetCode.
        /// With zero rows the combo is left unbound and SelectedValue stays null.
        /// </summary>
        public void bindDeviceName()
        {
            dt = module.selectDeviceList();
            if (dt.Rows.Count > 0)
            {
                cmbDeviceList.ItemsSource = dt.DefaultView;
                cmbDeviceList.DisplayMemberPath = "assetName";
                cmbDeviceList.SelectedValuePath = "assetCode";
                // Preselecting the first row gives SelectedValue an asset code before any submit.
                cmbDeviceList.SelectedItem = dt.DefaultView[0];
            }
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            string startTime = "";
            string stopTime = "";
            string status = "";
            string totalTime = "";
            string startLat = "";
            string startLong = "";
            string stopLat = "";
            string stopLong = "";
            string startAdress = "";
            string stopAdress = "";

            // Both flags live outside the day loop, so a period opened by one day's rows can be
            // closed by a row from a later day. flag1 is 1 while a period is open, and flag only
            // marks that the first opening has been seen.
            int flag = 0;
            int flag1 = 0;
            Grd_AC_Report.Visibility = Visibility.Visible;
            acReport.Clear();
            // Detaching the source clears the grid at once, even when the check below returns
            // early.
            Grd_AC_Report.ItemsSource = null;

            // An empty date picker stops here with a message.
            if (string.IsNullOrEmpty(dtpFrom.Text))
            {
                System.Windows.MessageBox.Show("please enter the correct information!");
                return;
            }
            // Formatting to yyyy-MM-dd and parsing again drops the time of day, so fDate is
            // midnight of the chosen date.
            DateTime fDate = Convert.ToDateTime(Convert.ToDateTime(dtpFrom.Text).ToString("yyyy-MM-dd"));
            string day = fDate.ToString("yyyy-MM-dd");
            // An item must be selected and its content must be an integer string; for example, an
            // item reading 7 gives days = 7 and an endDate seven days after From.
            string ddd = (cmbNoofDays.SelectedItem as ComboBoxItem).Content.ToString();
            int days = Convert.ToInt32((ddd));
            DateTime endDate = Convert.ToDateTime(fDate.AddDays(days).ToString("yyyy-MM-dd"));
            // The day is read before it is advanced, so the fetched dates are From through
            // From+days-1. With days = 3 that is three queries, starting with the From day.
            while (fDate.Date < endDate.Date)
            {
                string date = fDate.ToString("yyyy-MM-dd");
                fDate = fDate.AddDays(1.0);
                // If the combo was never bound, SelectedValue is null and Convert.ToString passes
                // an empty asset code.
                dt1 = module.GetACReportbyDate(Convert.ToString(cmbDeviceList.SelectedValue), date);
                if (dt1.Rows.Count > 0)
                {

                    for (int i = 0; i < dt1.Rows.Count; i++)
                    {

                        TimeSpan timeDiff = new TimeSpan();
                        // Readings whose rawInputs text is shorter than eight characters change
                        // neither flag nor the list.
                        int rawLength = dt1.Rows[i]["rawInputs"].ToString().Length;
                        DateTime dd = Convert.ToDateTime(dt1.Rows[i]["deviceTime"].ToString());
                        if (rawLength < 8)
                        {
                            string rawInputs = "OFF";
                        }
                        else
                        {
                            // Only the second character decides the state: rawInputs 01000000
                            // yields "1" and 00000000 yields "0". Any other character matches none
                            // of the three branches below.
                            string rawInputs = dt1.Rows[i]["rawInputs"].ToString().Substring(1, 1);
                            // Runs at most once per submit, since flag is never reset; later
                            // openings go through the flag1 == 0 branch further down. Setting
                            // flag1 here also stops that branch from firing again for the same
                            // row.
                            if (rawInputs == "1" && flag == 0)
                            {
                                flag = 1;
                                startTime = dt1.Rows[i]["deviceTime"].ToString();
                                startLat = dt1.Rows[i]["latitude"].ToString();
                                startLong = dt1.Rows[i]["longitude"].ToString();
                                // There is one synchronous lookup per transition. A failed
                                // download leaves the address empty and the report goes on.
                                string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToString(dt1.Rows[i]["latitude"], CultureInfo.InvariantCulture) + "," + Convert.ToString(dt1.Rows[i]["longitude"], CultureInfo.InvariantCulture) + "&sensor=false";
                                WebClient webClient = new WebClient();
                                startAdress = "";
                                try
                                {
                                    string result = webClient.DownloadString(url);
                                    XDocument xmlResult = XDocument.Parse(result);
                                    // Only the first formatted_address is used. If there is none, the
                                    // address stays empty.
                                    foreach (XElement element in xmlResult.Descendants("formatted_address"))
                                    {
                                        XContainer xMLFleet = element;
                                        startAdress = "" + xMLFleet.FirstNode;
                                        break;
                                    }
                                }
                                catch (WebException) { }
                                flag1 = 1;
                            }
                            // A "0" closes the open period. A "0" with no open period is skipped,
                            // and repeated "1" rows while a period is open keep the first start
                            // time.
                            if (flag1 == 1 && rawInputs == "0")
                            {
                                stopTime = dt1.Rows[i]["deviceTime"].ToString();
                                stopLat = dt1.Rows[i]["latitude"].ToString();
                                stopLong = dt1.Rows[i]["longitude"].ToString();

                                string url1 = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToString(dt1.Rows[i]["latitude"], CultureInfo.InvariantCulture) + "," + Convert.ToString(dt1.Rows[i]["longitude"], CultureInfo.InvariantCulture) + "&sensor=false";
                                WebClient webClient1 = new WebClient();
                                stopAdress = "";
                                try
                                {
                                    string result1 = webClient1.DownloadString(url1);
                                    XDocument xmlResult1 = XDocument.Parse(result1);
                                    foreach (XElement element in xmlResult1.Descendants("formatted_address"))
                                    {
                                        XContainer xMLFleet = element;
                                        stopAdress = "" + xMLFleet.FirstNode;
                                        break;
                                    }
                                }
                                catch (WebException) { }
                                flag1 = 0;

                                // Duration is stop minus start, in the order the rows arrive. For
                                // example, 10:00 to 10:30 gives a TimeSpan written as 00:30:00,
                                // and a span of a day or more gets a day prefix such as
                                // 1.02:00:00.
                                timeDiff = DateTime.Parse(stopTime) - DateTime.Parse(startTime);
                                totalTime = Convert.ToString(timeDiff);
                                // startLocation and endLocation always hold the fixed text Get
                                // Address; the looked-up addresses go into startAddress and
                                // stopAddress.
                                acReport.Add(new Class_AC_Report
                                {
                                    startTime = startTime,
                                    startLocation = "Get Address",
                                    endTime = stopTime,
                                    endLocation = "Get Address",
                                    startAddress = startAdress,
                                    stopAddress = stopAdress,
                                    assetCode = dt1.Rows[i]["assetCode"].ToString(),
                                    totalDuration = totalTime
                                });
                            }
                            else if (flag1 == 0 && rawInputs == "1")
                            {
                                // Reopens a period after a close, recording the new start point
                                // and its address the same way as the first opening.
                                startTime = dt1.Rows[i]["deviceTime"].ToString();
                                startLat = dt1.Rows[i]["latitude"].ToString();
                                startLong = dt1.Rows[i]["longitude"].ToString();
                                string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToString(dt1.Rows[i]["latitude"], CultureInfo.InvariantCulture) + "," + Convert.ToString(dt1.Rows[i]["longitude"], CultureInfo.InvariantCulture) + "&sensor=false";
                                WebClient webClient = new WebClient();
                                startAdress = "";
                                try
                                {
                                    string result = webClient.DownloadString(url);
                                    XDocument xmlResult = XDocument.Parse(result);
                                    foreach (XElement element in xmlResult.Descendants("formatted_address"))
                                    {
                                        XContainer xMLFleet = element;
                                        startAdress = "" + xMLFleet.FirstNode;
                                        break;
                                    }
                                }
                                catch (WebException) { }
                                flag1 = 1;
                            }
                        }
                    }
                    // This is reassigned only for days that returned rows, each time with a new list
                    // so the grid reads the rows added since. If no day has rows, the grid stays empty.
                    Grd_AC_Report.ItemsSource = new List<Class_AC_Report>(acReport);
                }
            }
        }
    }
}
