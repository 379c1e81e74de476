/*
 * Builds a trip report for one asset on one day by walking its archived position log in time order
 * and splitting it into alternating stopped and moving segments. The combo box is filled with
 * assets when the control is created. The submit handler then reads the chosen asset code, date
 * and times, queries the archive table, and runs a small state machine over the rows keyed on
 * speed. The ends of each finished segment are reverse-geocoded through a web request, and the
 * segment is added to a list that becomes the grid's item source.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GMap.NET;
using GMap.NET.MapProviders;
using module1Panel;
using System.Xml.Linq;
using System.Net;
using System.Data;
using MySql.Data.MySqlClient;



namespace syvoNix
{
    public partial class Report_Trip : UserControl
    {
        /// <summary>
        /// Supplies the asset table that is bound to the combo box.
        /// </summary>
        module1Panel.module1 module = new module1Panel.module1();
        DataTable dt;
        public Report_Trip()
        {
            this.InitializeComponent();
            bindDeviceName();
        }

        /// <summary>
        /// Holds the log rows from the latest submit. The loop reads only this in-memory table,
        /// after the connection is closed.
        /// </summary>
        DataTable dt1;
        /// <summary>
        /// One grid row, holding a stopped or moving segment with its end times, addresses,
        /// duration text and distance. The submit handler never sets the latitude and longitude
        /// properties, so they stay 0.
        /// </summary>
        public class Class_Trip_Report
        {
            public string assetName { get; set; }
            public string assetCode { get; set; }
            public double startLatitude { get; set; }
            public double endLatitude { get; set; }
            public double startLongitude { get; set; }
            public double endLongitude { get; set; }
            public string startDeviceTime { get; set; }
            public string endDeviceTime { get; set; }
            public double distance { get; set; }

            public string totalDuration { get; set; }
            public string startLocation { get; set; }
            public string endLocation { get; set; }
            public string Activity { get; set; }

            
        }
        /// <summary>
        /// Reused across clicks. It is cleared at the start of each submit and bound to the grid
        /// again at the end.
        /// </summary>
        List<Class_Trip_Report> tripReport = new List<Class_Trip_Report>();
        /// <summary>
        /// The user sees assetName, while SelectedValue yields the assetCode that the submit
        /// handler puts in the query. With no rows the combo stays unbound, so Convert.ToString of
        /// the null selection gives an empty asset code.
        /// </summary>
        public void bindDeviceName()
        {
            dt = module.selectDeviceList();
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
            Grd_Trip_Report.Visibility = Visibility.Visible;
            tripReport.Clear();
            // List<T> raises no change notifications, so detaching here and assigning the same
            // list at the end makes the grid read it again.
            Grd_Trip_Report.ItemsSource = null;

            // Only the time of day comes from these pickers. Both bounds take their date from the
            // date picker, so a To time earlier than the From time gives an empty window.
            DateTime d1 = Convert.ToDateTime(tpFrom.Value);
            DateTime d2 = Convert.ToDateTime(tpTo.Value);
            String fromTime = d1.ToString("HH:mm:ss");
            String toTime = d2.ToString("HH:mm:ss");

            // An empty date picker stops here with a message.
            if (string.IsNullOrEmpty(dtpFrom.Text))
            {
                System.Windows.MessageBox.Show("please enter the correct information!");
                return;
            }
            DateTime dateFrom = Convert.ToDateTime(dtpFrom.Text);
            // The archive table name ends with the day after the chosen date, formatted as
            // yyyyMMdd.
            DateTime d3 = dateFrom.AddDays(+1);
            String fromDate = dateFrom.ToString("yyyy-MM-dd");
            String fromDT = fromDate + " " + fromTime;
            String toDT = fromDate + " " + toTime;
            int count = 0;
            int count1 = 0;
            int count2 = 0;
            // count1 is 1 while a stopped segment is open, and completeMove is 1 while a moving
            // segment is open. count and count2 are set to 1 only inside their start branches and
            // reset to 0 at the end of every row of their speed branch.
            int completeMove = 0;
            string startLat = "";
            string startLong = "";
            string startTime = "";
            string endTime = "";
            string endLat = "";
            string endLong = "";
            string startLocation = "";
            string endLocation = "";
            // prevMileage is captured when a move opens and subtracted when it closes. Stopped
            // segments never touch it.
            double prevMileage = 0;
            double currentMileage=0;
            double speed = 0;
            DataTable assetCodeList =  module.SelectAlloldAssets();
            string connStrArv = "server=localhost;database=syvonix4;uid=root;pwd=YOUR_DB_PASSWORD;";
            MySqlConnection conn = new MySqlConnection(connStrArv);
            conn.Open();

            String assetCode = Convert.ToString(cmbDeviceList.SelectedValue);
            // The table name has to be concatenated because identifiers cannot be parameters. Rows
            // must arrive in ascending deviceTime order, because the segment loop depends on it.
            string query = "SELECT logID, logTime,assetCode,deviceTime,latitude,latitudePole,longitude,longitudePole,speedKPH,heading,batteryLevel,mileAge,assetName,displayName,rawInputs FROM pelbetia_archived"
                         + d3.ToString("yyyyMMdd") + " WHERE assetCode=@assetCode and deviceTime >@fromDT and deviceTime <@toDT Order by deviceTime ASC;";
            MySqlCommand myCommand1 = new MySqlCommand(query, conn);
            myCommand1.Parameters.AddWithValue("@assetCode", assetCode);
            myCommand1.Parameters.AddWithValue("@fromDT", fromDT);
            myCommand1.Parameters.AddWithValue("@toDT", toDT);
            MySqlDataAdapter myDA1 = new MySqlDataAdapter(myCommand1);
            dt1 = new DataTable();

            myDA1.Fill(dt1);
            conn.Close();
            // With no rows the loop is skipped and the grid is bound to the empty list.
            if (dt1.Rows.Count > 0)
            {
                TimeSpan difference = new TimeSpan();


                for (int i = 0; i < dt1.Rows.Count; i++)
                {
                    // A row counts as moving whenever speedKPH is anything other than exactly
                    // zero.
                    speed = Convert.ToDouble(dt1.Rows[i]["speedKPH"]);
                    if (speed == 0)
                    {
                        // The first zero-speed row after a move closes it and supplies the end
                        // position, time and mileage.
                        if (completeMove == 1)
                        {
                            endLat = dt1.Rows[i]["latitude"].ToString();
                            endLong = dt1.Rows[i]["longitude"].ToString();
                            endTime = dt1.Rows[i]["deviceTime"].ToString();
                            currentMileage = Convert.ToDouble(dt1.Rows[i]["mileAge"].ToString());

                            string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + endLat + "," + endLong + "&sensor=false";
                            string xmlString = new WebClient().DownloadString(url);
                            XDocument xdoc = XDocument.Parse(xmlString);

                            // Only the first formatted_address element is used, and its first
                            // child is the address text. If the response has none, endLocation
                            // keeps the value from an earlier segment.
                            foreach (XElement formatted_address1 in xdoc.Descendants("formatted_address"))
                            {
                                 XElement formatted_address = formatted_address1;
                                 endLocation = String.Format("{0}", formatted_address.FirstNode);
                                break;
                            }
                            completeMove = 0;

                            // Distance is the mileage difference divided by 1000. For example, an
                            // end of 152300 and a start of 150800 give 1.5.
                            double totalDistance = (Convert.ToDouble(currentMileage - prevMileage))/1000;
                            difference = (DateTime.Parse(endTime) - DateTime.Parse(startTime));
                            
                            // TimeSpan's default text is [d.]hh:mm:ss, so 08:00:00 to 08:25:30
                            // gives "00:25:30".
                            String durationOfDifference = Convert.ToString(difference);

                            tripReport.Add(new Class_Trip_Report()
                            {
                                assetName = dt1.Rows[i]["assetName"].ToString(),
                                assetCode = dt1.Rows[i]["assetCode"].ToString(),
                                startDeviceTime = startTime,
                                endDeviceTime = endTime,
                                startLocation = startLocation,
                                endLocation = endLocation,
                                totalDuration = durationOfDifference,
                                distance = totalDistance,
                                Activity = "Moving"
                            });
                        }
                        // completeMove was just cleared above, so the row that ended a move also
                        // opens the next stop. Adjacent segments therefore share a boundary row
                        // and time.
                        if (count == 0 && count1 == 0 && completeMove == 0)
                        {
                            count += 1;
                            startLat = dt1.Rows[i]["latitude"].ToString();
                            startLong = dt1.Rows[i]["longitude"].ToString();
                            startTime = dt1.Rows[i]["deviceTime"].ToString();


                            //start location

                            string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + startLat + "," + startLong + "&sensor=false";
                            string xmlString = new WebClient().DownloadString(url);
                            XDocument xdoc = XDocument.Parse(xmlString);

                            foreach (XElement formatted_address1 in xdoc.Descendants("formatted_address"))
                            {
                                XElement formatted_address = formatted_address1;
                                startLocation = String.Format("{0}", formatted_address.FirstNode);
                                break;
                            }




                            count1 = 1;

                        }

                        count = 0;
                    }
                    // For speeds 0, 0, 30, 40, 0: row 1 opens a stop, row 3 closes it and opens a
                    // move, and row 5 closes the move and opens a new stop. A segment still open
                    // after the last row is never added.
                    if (speed != 0)
                    {
                        // The first moving row closes an open stop. Its distance is fixed at 0 and
                        // no mileage is read.
                        if (count1 == 1)
                        {
                            endLat = dt1.Rows[i]["latitude"].ToString();
                            endLong = dt1.Rows[i]["longitude"].ToString();
                            endTime = dt1.Rows[i]["deviceTime"].ToString();
                            currentMileage = Convert.ToDouble(dt1.Rows[i]["mileAge"].ToString());

                            string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + endLat + "," + endLong + "&sensor=false";
                            string xmlString = new WebClient().DownloadString(url);
                            XDocument xdoc = XDocument.Parse(xmlString);

                            foreach (XElement formatted_address1 in xdoc.Descendants("formatted_address"))
                            {
                                XElement formatted_address = formatted_address1;
                                endLocation = String.Format("{0}", formatted_address.FirstNode);
                                break;
                            }
                            // Clearing count1 before the check below lets this same row open the
                            // next move.
                            count1 = 0;
                            difference = (DateTime.Parse(endTime) - DateTime.Parse(startTime));

                            String durationOfDifference = Convert.ToString(difference);

                            tripReport.Add(new Class_Trip_Report()
                            {
                                assetName = dt1.Rows[i]["assetName"].ToString(),
                                assetCode = dt1.Rows[i]["assetCode"].ToString(),
                                startDeviceTime = startTime,
                                endDeviceTime = endTime,
                                startLocation = startLocation,
                                endLocation = endLocation,
                                totalDuration = durationOfDifference,
                                distance = 0,
                                Activity = "Stopped"
                            });
                        }
                        // count2 is always 0 here, so this opens a move whenever neither a move
                        // nor a stop is open.
                        if (count2 == 0 && completeMove == 0&&count1==0)
                        {
                            count2 += 1;
                            startLat = dt1.Rows[i]["latitude"].ToString();
                            startLong = dt1.Rows[i]["longitude"].ToString();
                            startTime = dt1.Rows[i]["deviceTime"].ToString();
                            prevMileage=Convert.ToDouble(dt1.Rows[i]["mileAge"].ToString());


                            //start location

                            string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + startLat + "," + startLong + "&sensor=false";
                            string xmlString = new WebClient().DownloadString(url);
                            XDocument xdoc = XDocument.Parse(xmlString);

                            foreach (XElement formatted_address1 in xdoc.Descendants("formatted_address"))
                            {
                                XElement formatted_address = formatted_address1;
                                startLocation = String.Format("{0}", formatted_address.FirstNode);
                                break;
                            }

                            // While completeMove is 1, later moving rows match neither branch, so
                            // the move keeps the first moving row as its start.
                            completeMove = 1;



                        }
                        count2 = 0;
                    }

                }
            }
            // Segments become visible only here, after the whole log has been processed.
            Grd_Trip_Report.ItemsSource = tripReport;



           
        }
    }
}
