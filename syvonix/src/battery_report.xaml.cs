/*
 * Builds a table of power-on intervals for one device over a chosen run of days. The constructor
 * fills the device combo box, and the submit handler queries each day in turn for the selected
 * asset code, walking the rows in order. A row whose rawInputs starts with "1" opens an interval,
 * and a later row starting with "0" closes it. Both ends are reverse-geocoded through the Google
 * geocoding XML service, and each closed pair becomes one Class_Battery_Report row. The
 * open-interval flag is a local of the handler that persists across days, so an interval may start
 * on one day and close on a later one.
 */
using GMap.NET;
using GMap.NET.WindowsForms;
using GMap.NET.WindowsForms.Markers;
using module1Panel;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace syvonix
{
    /// <summary>
    /// Interaction logic for Battery_Report.xaml
    /// </summary>
    public partial class Battery_Report : UserControl
    {
        public Battery_Report()
        {
            InitializeComponent();
            bindDeviceName();
        }
        /// <summary>
        /// dt holds the device list; dt1 is replaced by each day's query inside the submit loop.
        /// </summary>
        DataTable dt, dt1;
        module1 module = new module1();
        /// <summary>
        /// Fills the device combo box and preselects the first device, so a submit without any user
        /// choice still has an asset code. When the query returns no rows, the combo box is left
        /// unbound.
        /// </summary>
        public void bindDeviceName()
        {
            dt = module.selectDeviceList();
            if (dt.Rows.Count > 0)
            {
                cmbDeviceList.ItemsSource = dt.DefaultView;
                // The combo box shows assetName, while SelectedValue yields assetCode, which is
                // the key passed to the per-day query.
                cmbDeviceList.DisplayMemberPath = "assetName";
                cmbDeviceList.SelectedValuePath = "assetCode";
                cmbDeviceList.SelectedItem = dt.DefaultView[0];
            }
        }
        /// <summary>
        /// Rows for the grid; cleared at the start of each submit, so results never accumulate
        /// across clicks.
        /// </summary>
        List<Class_Battery_Report> batteryReport = new List<Class_Battery_Report>();
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            String startTime = "", stopTime = "", timeDiff = "", startLatitude = "", startLongitude = "", EndLatitude = "", EndLongitude = "", startAddress = "", stopAddress = "";
            // insertDataTime moves from 0 to 1 on the first "1" row of the click and never resets.
            // insertDataTime1 is 1 while an interval is open and 0 otherwise.
            int insertDataTime = 0, insertDataTime1 = 0;
            Grd_Battery_Report.Visibility = Visibility.Visible;
            batteryReport.Clear();
            Grd_Battery_Report.ItemsSource=null;
            // Formatting to yyyy-MM-dd and parsing again drops any time of day, so the loop
            // compares whole dates.
            DateTime sDate = Convert.ToDateTime((Convert.ToDateTime(dtpFrom.Text).ToString("yyyy-MM-dd")));
            String fromDate = sDate.ToString("yyyy-MM-dd");
            // The selected day count is read from the ComboBoxItem content text, which must parse
            // as an integer.
            String NoOfdays=((ComboBoxItem)cmbNoofDays.SelectedItem).Content.ToString();
            int nODays = Convert.ToInt32(NoOfdays);
            // fDate is exclusive: From plus the day count, at midnight.
            DateTime fDate = Convert.ToDateTime(sDate.AddDays(nODays).ToString("yyyy-MM-dd"));
            while (sDate.Date < fDate.Date)
            {
                // The day is read before it is advanced. With 3 days selected, the days queried are
                // From, From+1 and From+2.
                String toDate = sDate.ToString("yyyy-MM-dd");
                sDate = sDate.AddDays(1);
                dt1 = module.GetBatteryReportbyDate(Convert.ToString(cmbDeviceList.SelectedValue), toDate);
                if (dt1.Rows.Count > 0)
                {
                    for (int j = 0; j < dt1.Rows.Count; j++)
                    {
                        TimeSpan timeDifference = default(TimeSpan);
                        int attribute = dt1.Rows[j]["rawInputs"].ToString().Length;
                        DateTime logTime = Convert.ToDateTime(dt1.Rows[j]["deviceTime"].ToString());
                        // Rows whose rawInputs has fewer than 8 characters are skipped entirely.
                        // They neither open nor close an interval.
                        if (attribute < 8)
                        {
                        }
                        else
                        {
                            // Only the first character of rawInputs is read, as the power flag.
                            String powerInputs = dt1.Rows[j]["rawInputs"].ToString().Substring(0, 1);
                            if (powerInputs == "1")
                            {
                                // The first "1" row of the click is handled here. Because
                                // insertDataTime1 becomes 1, the else-if branch below does not
                                // handle this same row a second time.
                                if (insertDataTime == 0)
                                {
                                    insertDataTime++;
                                    startTime = dt1.Rows[j]["deviceTime"].ToString();
                                    startLatitude = dt1.Rows[j]["latitude"].ToString();
                                    startLongitude = dt1.Rows[j]["longitude"].ToString();
                                    // The invariant culture keeps the decimal point as '.' in the
                                    // query string, whatever the machine's locale.
                                    string latlongadd = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToString(dt1.Rows[j]["latitude"], CultureInfo.InvariantCulture) + "," + Convert.ToString(dt1.Rows[j]["longitude"], CultureInfo.InvariantCulture) + "&sensor=false";
                                    startAddress = "";
                                    try
                                    {
                                        // Only a WebException is caught, which leaves the address
                                        // empty. A reply that does not parse as XML throws out of
                                        // the handler.
                                        string xmlString = new WebClient().DownloadString(latlongadd);

                                        System.Xml.Linq.XDocument xmlElm = System.Xml.Linq.XDocument.Parse(xmlString);

                                        // Only the first formatted_address is used. Its first
                                        // child node, normally the text, is turned into a string.
                                        // With no such element, the address stays empty.
                                        foreach (XElement element in xmlElm.Descendants("formatted_address"))
                                        {
                                           XElement add = element;
                                            startAddress = "" + add.FirstNode;
                                            break;
                                        }
                                    }
                                    catch (WebException) { }
                                    insertDataTime1 = 1;
                                }
                            }
                            // Closes an open interval at the first "0" row. Further "1" rows while
                            // the interval is open fall through both branches, so the earliest
                            // start time is kept.
                            if (insertDataTime1 == 1 && powerInputs == "0")
                            {
                                stopTime = dt1.Rows[j]["deviceTime"].ToString();
                                EndLatitude = dt1.Rows[j]["latitude"].ToString();
                                EndLongitude = dt1.Rows[j]["longitude"].ToString();
                                string latlongadd = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToString(dt1.Rows[j]["latitude"], CultureInfo.InvariantCulture) + "," + Convert.ToString(dt1.Rows[j]["longitude"], CultureInfo.InvariantCulture) + "&sensor=false";
                                stopAddress = "";
                                try
                                {
                                    string xmlString = new WebClient().DownloadString(latlongadd);

                                    System.Xml.Linq.XDocument xmlElm = System.Xml.Linq.XDocument.Parse(xmlString);

                                    foreach (XElement element in xmlElm.Descendants("formatted_address"))
                                    {
                                        XElement add = element;
                                        stopAddress = "" + add.FirstNode;
                                        break;
                                    }
                                }
                                catch (WebException) { }
                                insertDataTime1 = 0;
                                // Both times are parsed back from their row strings. A start of
                                // 10:00:00 and a stop of 12:30:00 the same day give "02:30:00"; a
                                // stop one day and two hours later gives "1.02:00:00".
                                timeDifference = DateTime.Parse(stopTime) - DateTime.Parse(startTime);
                                timeDiff = Convert.ToString(timeDifference);
                                // startLocation and endLocation are always the literal "Get
                                // Address". assetCode comes from the closing row.
                                batteryReport.Add(new Class_Battery_Report() { startTime = startTime, startLocation = "Get Address", endTime = stopTime, endLocation = "Get Address", startAddress = startAddress, stopAddress = stopAddress,assetCode=dt1.Rows[j]["assetCode"].ToString(), totalDuration = timeDiff });
                            }
                            else if (insertDataTime1 == 0 && powerInputs == "1")
                            {
                                startTime = dt1.Rows[j]["deviceTime"].ToString();
                                startLatitude = dt1.Rows[j]["latitude"].ToString();
                                startLongitude = dt1.Rows[j]["longitude"].ToString();
                                string latlongadd = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToString(dt1.Rows[j]["latitude"], CultureInfo.InvariantCulture) + "," + Convert.ToString(dt1.Rows[j]["longitude"], CultureInfo.InvariantCulture) + "&sensor=false";
                                startAddress = "";
                                try
                                {
                                    string xmlString = new WebClient().DownloadString(latlongadd);

                                    System.Xml.Linq.XDocument xmlElm = System.Xml.Linq.XDocument.Parse(xmlString);

                                    foreach (XElement element in xmlElm.Descendants("formatted_address"))
                                    {
                                        XElement add = element;
                                        startAddress = "" + add.FirstNode;
                                        break;
                                    }
                                }
                                catch (WebException) { }
                                insertDataTime1 = 1;
                            }
                        }
                    }
                    // The grid is rebound after every day that returned rows, each time to a new
                    // copy of the growing list, so it reads the rows added since.
                    Grd_Battery_Report.ItemsSource = new List<Class_Battery_Report>(batteryReport);
                }
            }
        }
     
        /// <summary>
        /// Grid row. The submit handler sets only the start and end times, start and end locations,
        /// the two addresses, assetCode and totalDuration. The other properties stay null.
        /// </summary>
        public class Class_Battery_Report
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
    }
}
