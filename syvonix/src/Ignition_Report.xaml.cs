/*
 * Lists the periods during which a chosen device's ignition was on, over a chosen number of days.
 * The constructor fills the device combo box from module.selectDeviceList. btnSubmit_Click then
 * asks module.GetIgnReportbyDate for each day in turn and scans the rows in order, reading the
 * third character of rawInputs as the ignition flag. A "1" opens a period and a later "0" closes
 * it, adding a Class_Ign_Report with both times, reverse-geocoded addresses and the duration. The
 * open or closed state lasts across days, so a period that starts on one day can close on the
 * next.
 */
using module1Panel;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Xml.Linq;
using System.Linq;

namespace syvoNix
{
    /// <summary>
    /// Interaction logic for Ignition_Report.xaml
    /// </summary>
    public partial class Ignition_Report : UserControl
    {
        /// <summary>
        /// Data source for both the device list and the per-day rows.
        /// </summary>
        module1 module = new module1();
        DataTable dt;
        DataTable dt1;
        /// <summary>
        /// Collects every period found by one submit across all days; it is cleared at the start of
        /// each submit.
        /// </summary>
        List<Class_Ign_Report> IgnReport = new List<Class_Ign_Report>();

        /// <summary>
        /// Submit fills only startTime, endTime, startLocation, endLocation, startAddress,
        /// stopAddress, assetCode and totalDuration; the other properties stay null.
        /// </summary>
        public class Class_Ign_Report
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


        public Ignition_Report()
        {
            InitializeComponent();
            bindDeviceName();
        }

        public void bindDeviceName()
        {
            dt = module.selectDeviceList();
            // With no devices the combo stays empty, SelectedValue is null, and Convert.ToString
            // turns it into an empty asset code at submit.
            if (dt.Rows.Count > 0)
            {
                cmbDeviceList.ItemsSource = dt.DefaultView;
                cmbDeviceList.DisplayMemberPath = "assetName";
                cmbDeviceList.SelectedValuePath = "assetCode";
                // The first device is preselected so a submit has an asset code without any user
                // choice.
                cmbDeviceList.SelectedItem = dt.DefaultView[0];
            }
        }

        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {
            string startTime_ign_on = "";
            string startTime_Ign_off = "";
            string tottime;
            string startlocat = "";
            string startlongitude = "";
            string Endlocat = "";
            string Endlongitude = "";
            string startAddress = "";
            string endAddress = "";
            // s becomes 1 at the first opening and is never reset, so it only gates that first
            // opening. e_o is 1 while a period is open and 0 otherwise.
            int s = 0;
            int e_o = 0;


            Grd_Ign_Report.Visibility = Visibility.Visible;
            IgnReport.Clear();

            Grd_Ign_Report.ItemsSource = null;
            // An empty date picker stops here with a message.
            if (string.IsNullOrEmpty(dtpFrom.Text))
            {
                System.Windows.MessageBox.Show("please enter the correct information!");
                return;
            }
            // The time of day is dropped by formatting to a date string and parsing it back.
            DateTime date_from = Convert.ToDateTime(Convert.ToDateTime(dtpFrom.Text).ToString("yyyy-MM-dd"));
            string date_from_ = date_from.ToString("yyyy-MM-dd");

            // The chosen item's content must be integer text, or Convert.ToInt32 throws before any
            // day is read.
            string d = ((ComboBoxItem)cmbNoofDays.SelectedItem).Content.ToString();
            int day = Convert.ToInt32(d);
            // date_to is the day after the last day to read: From on the 10th with 3 days gives
            // the 13th.
            DateTime date_to = Convert.ToDateTime(date_from.AddDays(day).ToString("yyyy-MM-dd"));

            // The day is read before it is advanced, so with From on day D and 3 days, the days
            // read are D, D+1 and D+2.
            while (date_from.Date < date_to.Date)
            {
                string date_from1 = date_from.ToString("yyyy-MM-dd");
                date_from = date_from.AddDays(1);


                dt1 = module.GetIgnReportbyDate(Convert.ToString(cmbDeviceList.SelectedValue), date_from1);
                if (dt1.Rows.Count > 0)
                {

                    for (int i = 0; i < dt1.Rows.Count; i++)
                    {
                        TimeSpan startTime_ign_diff = new TimeSpan();
                        int a1 = dt1.Rows[i]["rawInputs"].ToString().Length;
                        DateTime date = Convert.ToDateTime(dt1.Rows[i]["deviceTime"].ToString());
                        String camio = null;
                        // Rows whose rawInputs has fewer than 8 characters get "OFF" but leave s
                        // and e_o unchanged, so they neither open nor close a period.
                        if (a1 < 8)
                        {
                            camio = "OFF";
                        }
                        else
                        {
                            // The character at index 2 is the ignition flag; any value other than
                            // "1" or "0" is ignored by the checks below.
                            camio = dt1.Rows[i]["rawInputs"].ToString().Substring(2, 1);

                            // This branch handles only the first opening of a submit; every later
                            // opening goes through the e_o == 0 branch further down.
                            if (camio == "1" && s == 0)
                            {
                                s++;
                                startTime_ign_on = dt1.Rows[i]["deviceTime"].ToString();
                                startlocat = dt1.Rows[i]["latitude"].ToString();
                                startlongitude = dt1.Rows[i]["longitude"].ToString();


                                // One synchronous request is made per transition, on the UI
                                // thread. A network failure leaves the address empty.
                                string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToString(dt1.Rows[i]["latitude"], CultureInfo.InvariantCulture) + "," + Convert.ToString(dt1.Rows[i]["longitude"], CultureInfo.InvariantCulture) + "&sensor=false";
                                startAddress = "";
                                try
                                {
                                    string text = new WebClient().DownloadString(url);
                                    XDocument xmlDoc = XDocument.Parse(text);
                                    // Only the first formatted_address is used. If the reply has none,
                                    // the address stays empty.
                                    foreach (XElement streetaddress in xmlDoc.Descendants("formatted_address"))
                                    {
                                        XElement element = streetaddress;
                                        startAddress = string.Concat(element.FirstNode);
                                        break;
                                    }
                                }
                                catch (WebException) { }
                                e_o = 1;

                            }
                            // A "0" closes the period only while one is open; a "0" while closed,
                            // or a "1" while already open, changes nothing.
                            if (e_o == 1 && camio == "0")
                            {
                                startTime_Ign_off = dt1.Rows[i]["deviceTime"].ToString();
                                Endlocat = dt1.Rows[i]["latitude"].ToString();
                                Endlongitude = dt1.Rows[i]["longitude"].ToString();


                                string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToString(dt1.Rows[i]["latitude"], CultureInfo.InvariantCulture) + "," + Convert.ToString(dt1.Rows[i]["longitude"], CultureInfo.InvariantCulture) + "&sensor=false";
                                endAddress = "";
                                try
                                {
                                    string text = new WebClient().DownloadString(url);
                                    XDocument xmlDoc = XDocument.Parse(text);
                                    foreach (XElement streetaddress in xmlDoc.Descendants("formatted_address"))
                                    {
                                        XElement element = streetaddress;
                                        endAddress = string.Concat(element.FirstNode);
                                        break;
                                    }
                                }
                                catch (WebException) { }
                                e_o = 0;

                                // Both times are parsed back from the deviceTime text: on at
                                // 08:15:00 and off at 09:40:30 gives "01:25:30", and a period over
                                // 24 hours shows a day part such as "1.02:00:00".
                                startTime_ign_diff = Convert.ToDateTime(startTime_Ign_off) - Convert.ToDateTime(startTime_ign_on);

                                tottime = Convert.ToString(startTime_ign_diff);

                                // A period still open after the last row of the last day never
                                // reaches this point, so it is left out of the report.
                                IgnReport.Add(new Class_Ign_Report
                                {
                                    startTime = startTime_ign_on,
                                    startLocation = "Get Address",
                                    endTime = startTime_Ign_off,
                                    endLocation = "Get Address",
                                    startAddress = startAddress,
                                    stopAddress = endAddress,
                                    assetCode = dt1.Rows[i]["assetCode"].ToString(),
                                    totalDuration = tottime,
                                });

                            }
                            else if (e_o == 0 && camio == "1")
                            {

                                startTime_ign_on = dt1.Rows[i]["deviceTime"].ToString();
                                startlocat = dt1.Rows[i]["latitude"].ToString();
                                startlongitude = dt1.Rows[i]["longitude"].ToString();
                                string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToString(dt1.Rows[i]["latitude"], CultureInfo.InvariantCulture) + "," + Convert.ToString(dt1.Rows[i]["longitude"], CultureInfo.InvariantCulture) + "&sensor=false";
                                startAddress = "";
                                try
                                {
                                    string text = new WebClient().DownloadString(url);
                                    XDocument xmlDoc = XDocument.Parse(text);
                                    foreach (XElement streetaddress in xmlDoc.Descendants("formatted_address"))
                                    {
                                        XElement element = streetaddress;
                                        startAddress = string.Concat(element.FirstNode);
                                        break;
                                    }
                                }
                                catch (WebException) { }
                                e_o = 1;

                            }
                        }

                    }
                    // A new list each time, so the grid reads the rows added since. If no day
                    // returns rows, the grid is visible but has no source.
                    Grd_Ign_Report.ItemsSource = new List<Class_Ign_Report>(IgnReport);
                }
            }
        }

    }
}
