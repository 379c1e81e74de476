/*
 * Builds a stoppage report for one device over a time window within a single day and shows it in a
 * grid. The constructor fills the device combo box. The submit handler fetches the device's rows
 * for the window through module1 and walks them in order. It treats a run of zero-speed rows as
 * one stop, which ends at the first moving row or at the last row. Each stop that lasts at least
 * the row's minTimeToStoppage seconds is reverse-geocoded through the Google geocoding XML
 * endpoint and added to a list, and that list is bound to the grid once the loop finishes.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Net;
using System.Data.SqlClient;
using System.Xml.Linq;
using System.Data;

namespace syvonix
{
    /// <summary>
    /// Interaction logic for report_stoppage.xaml
    /// </summary>
    public partial class Report_stoppage : UserControl
    {
        module1Panel.module1 module = new module1Panel.module1();
        private DataTable dt = new DataTable();
        private DataTable dt1 = new DataTable();
        /// <summary>
        /// This list is reused on every submit and is cleared at the start of each one.
        /// </summary>
        List<Class_Stoppage_Report> stoppageReport = new List<Class_Stoppage_Report>();
        public Report_stoppage()
        {
            InitializeComponent();
            bindDeviceName();
        }
        public void bindDeviceName()
        {
            dt = module.selectDeviceList();
            // The combo shows each row's assetName, but its SelectedValue is the assetCode that
            // the submit handler passes to the report query. With no rows the combo stays unbound,
            // and Convert.ToString turns the null SelectedValue into an empty string.
            if (dt.Rows.Count > 0)
            {
                cmbDeviceList.ItemsSource = dt.DefaultView;
                cmbDeviceList.DisplayMemberPath = "assetName";
                cmbDeviceList.SelectedValuePath = "assetCode";
                cmbDeviceList.SelectedItem = dt.DefaultView[0];
            }
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Grd_StoppageReport.Visibility = Visibility.Visible;
                stoppageReport.Clear();
                // The same list instance is assigned again after the loop, so clearing the source
                // here makes that later assignment a real change and the grid rebinds.
                Grd_StoppageReport.ItemsSource = null;
                // Only the times of tpFrom and tpTo and only the date of dtpFrom are used, so both
                // ends share one day: 08:00 and 17:30 become "yyyy-MM-dd 08:00:00" and "yyyy-MM-dd
                // 17:30:00".
                DateTime startTime = Convert.ToDateTime(tpFrom.Value);
                DateTime endTime = Convert.ToDateTime(tpTo.Value);
                string startTime1 = startTime.ToString("HH:mm:ss");
                string endTime1 = endTime.ToString("HH:mm:ss");
                DateTime Date = Convert.ToDateTime(dtpFrom.Text);
                string Date1 = Date.ToString("yyyy-MM-dd");
                string startDateTime = Date1 + " " + startTime1;
                string endDateTime = Date1 + " " + endTime1;
                // start and count1 act as flags. start is 1 while a stop is open, so later
                // zero-speed rows keep the first start time. count1 is 1 while that stop waits for
                // its end.
                int start = 0;
                int count1 = 0;
                int countRows = 0;
                int minuteCount = 0;
                int count3 = 0;
                string startDeviceTime = "";
                string endDeviceTime = "";
                string totalDuration = "";
                string nextDeviceTime = "";
                string prevDeviceTime = "";
                string Latitude = "";
                string Longitude = "";
                string Location = "";
                double speedKPH = 0.0;

                // For each row, the loop reads speedKPH, deviceTime, latitude, longitude,
                // assetName, assetCode and minTimeToStoppage.
                dt1 = module.GetStoppageReport(Convert.ToString(cmbDeviceList.SelectedValue), startDateTime, endDateTime);
                int count = dt1.Rows.Count;
                // With no rows, the grid stays visible but empty, because its source was cleared
                // above.
                if (dt1.Rows.Count > 0)
                {
                    TimeSpan ts = new TimeSpan();

                    for (int j = 0; j < dt1.Rows.Count; j++)
                    {
                        speedKPH = Convert.ToDouble(dt1.Rows[j]["speedKPH"]);
                        // A zero-speed row opens a stop only when none is open, so the stop's
                        // start time is the time of its first stationary row.
                        if (speedKPH == 0 && start == 0)
                        {
                            start++;
                            startDeviceTime = dt1.Rows[j]["deviceTime"].ToString();
                            count1 = 1;
                        }


                        // Example: speed 0 at 10:00:00, 0 at 10:02:00, then 15 at 10:05:00, with
                        // minTimeToStoppage 180. The stop runs from 10:00:00 to 10:05:00, which is
                        // 300 seconds, so it is listed.
                        if (count1 == 1 && speedKPH != 0)
                        {
                            endDeviceTime = dt1.Rows[j]["deviceTime"].ToString();
                            Latitude = dt1.Rows[j]["latitude"].ToString();
                            Longitude = dt1.Rows[j]["longitude"].ToString();
                            count1 = 0;
                            // The stop is closed, so the next zero-speed row opens a new one.
                            start = 0;
                            // totalDuration is the TimeSpan text, for example 00:05:00, or
                            // 1.02:00:00 once the span passes a day. totalSec holds the same span
                            // in seconds.
                            ts = ((DateTime.Parse(endDeviceTime)) - (DateTime.Parse(startDeviceTime)));
                            totalDuration = Convert.ToString(ts);
                            string totalSec = "";
                            totalSec = Convert.ToString((Convert.ToDateTime(endDeviceTime).Subtract(Convert.ToDateTime(startDeviceTime))).TotalSeconds);
                            // The threshold comes from the row that ends the stop. A shorter stop
                            // is dropped, and its flags are already reset.
                            if (Convert.ToInt32(totalSec) >= Convert.ToInt32(dt1.Rows[j]["minTimeToStoppage"]))
                            {
                                // The address is looked up at the coordinates of the moving row
                                // that ended the stop. The invariant culture keeps the decimal
                                // separator a dot in the query string.
                                string requestUriString = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToString(dt1.Rows[j]["latitude"], CultureInfo.InvariantCulture) + "," + Convert.ToString(dt1.Rows[j]["longitude"], CultureInfo.InvariantCulture) + "&sensor=false";
                                // Each listed stop makes one request, and the handler waits for it
                                // before going on. A failed request or bad XML jumps to the catch.
                                string str4 = new WebClient().DownloadString(requestUriString);

                                XDocument document = XDocument.Parse(str4);
                                Location = "";
                                // Only the first formatted_address is used. If the response has
                                // none, Location stays empty.
                                foreach (XElement element in document.Descendants("formatted_address"))
                                {
                                    XElement element2 = element;
                                    Location = element2.FirstNode + "";
                                    break;
                                }


                                stoppageReport.Add(new Class_Stoppage_Report()
                                {
                                    assetName = dt1.Rows[j]["assetName"].ToString(),
                                    assetCode = dt1.Rows[j]["assetCode"].ToString(),
                                    startDeviceTime = startDeviceTime,
                                    endDeviceTime = endDeviceTime,
                                    Location = Location,
                                    totalDuration = totalDuration
                                });
                            }
                        }
                        else if (count1 == 1 && speedKPH == 0)
                        {
                            // This also runs on the row that opened the stop. A stop is listed
                            // here only on the last row, one still stopped when the window ends;
                            // otherwise the moving row that ends it lists it once.
                            endDeviceTime = dt1.Rows[j]["deviceTime"].ToString();
                            Latitude = dt1.Rows[j]["latitude"].ToString();
                            Longitude = dt1.Rows[j]["longitude"].ToString();
                            // With a single zero-speed row, start and end are the same reading, so
                            // the duration is 00:00:00 and the stop is listed only if
                            // minTimeToStoppage is 0 or less.
                            ts = ((DateTime.Parse(endDeviceTime)) - (DateTime.Parse(startDeviceTime)));
                            totalDuration = Convert.ToString(ts);
                            string totalSec = "";
                            totalSec = Convert.ToString((Convert.ToDateTime(endDeviceTime).Subtract(Convert.ToDateTime(startDeviceTime))).TotalSeconds);
                            if (j == dt1.Rows.Count - 1 && Convert.ToInt32(totalSec) >= Convert.ToInt32(dt1.Rows[j]["minTimeToStoppage"]))
                            {
                                // In this branch the lookup uses the last row's coordinates, where
                                // the device was still standing.
                                string requestUriString = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToString(dt1.Rows[j]["latitude"], CultureInfo.InvariantCulture) + "," + Convert.ToString(dt1.Rows[j]["longitude"], CultureInfo.InvariantCulture) + "&sensor=false";
                                string str4 = new WebClient().DownloadString(requestUriString);

                                XDocument document = XDocument.Parse(str4);
                                Location = "";
                                foreach (XElement element in document.Descendants("formatted_address"))
                                {
                                    XElement element2 = element;
                                    Location = element2.FirstNode + "";
                                    break;
                                }
                                stoppageReport.Add(new Class_Stoppage_Report()
                                {
                                    assetName = dt1.Rows[j]["assetName"].ToString(),
                                    assetCode = dt1.Rows[j]["assetCode"].ToString(),
                                    startDeviceTime = startDeviceTime,
                                    endDeviceTime = endDeviceTime,
                                    Location = Location,
                                    totalDuration = totalDuration
                                });
                            }
                        }

                    }
                    // The list is bound only after the loop, so if any row throws, no stop from
                    // this run reaches the grid.
                    Grd_StoppageReport.ItemsSource = stoppageReport;
                }
            }
            catch (Exception ee)
            {
                // Any exception, such as an unparsable deviceTime or a failed lookup, ends the
                // handler with its full text shown in a message box.
                MessageBox.Show("error=" + ee);
            }
        }

        private void cmbDeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
        /// <summary>
        /// Holds one row of the report grid. The submit handler sets assetName, assetCode, both
        /// device times, Location and totalDuration on each row it adds.
        /// </summary>
        public class Class_Stoppage_Report
        {
            private string _assetName;
            private string _assetCode;
            private double _startLatitude;
            private double _endLatitude;
            private double _startLongitude;
            private double _endLongitude;
            private string _startDeviceTime;
            private string _endDeviceTime;
            private double _distance;
            private string _totalDuration;
            private string _Location;
            public string assetName
            {
                get { return _assetName; }
                set { _assetName = value; }
            }

            public string assetCode
            {
                get { return _assetCode; }
                set { _assetCode = value; }
            }

            public double startLatitude
            {
                get { return _startLatitude; }
                set { _startLatitude = value; }
            }
            public double endLatitude
            {
                get { return _endLatitude; }
                set { _endLatitude = value; }
            }
            public double startLongitude
            {
                get { return _startLongitude; }
                set { _startLongitude = value; }
            }
            public double endLongitude
            {
                get { return _endLongitude; }
                set { _endLongitude = value; }
            }
            public string startDeviceTime
            {
                get { return _startDeviceTime; }
                set { _startDeviceTime = value; }
            }
            public string endDeviceTime
            {
                get { return _endDeviceTime; }
                set { _endDeviceTime = value; }
            }
            public double distance
            {
                get { return _distance; }
                set { _distance = value; }
            }
            public string totalDuration
            {
                get { return _totalDuration; }
                set { _totalDuration = value; }
            }
            public string Location
            {
                get { return _Location; }
                set { _Location = value; }
            }

        }

    }
}
