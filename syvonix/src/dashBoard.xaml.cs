/*
 * Shows the latest record for each device, with a looked-up street address and power, camera and
 * ignition states decoded from rawInputs. bind_deviceList runs when the control is built and again
 * on each Refresh click. It reads module.selectDeviceList, makes one synchronous reverse-geocoding
 * request per row, and binds a new list of Devicelist items to dataGrid1. The decoded states pass
 * through the fields powerr, camreaa and ignitionn, which each row overwrites just before its item
 * is built.
 */
using module1Panel;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml.Linq;

namespace syvoNix
{
    /// <summary>
    /// Interaction logic for dashBoard.xaml
    /// </summary>
    public partial class dashBoard : UserControl
    {
        module1 module = new module1();
        DataTable dt;
        /// <summary>
        /// These three hold only the current row's decoded states, between decoding and building
        /// its Devicelist item.
        /// </summary>
        private string powerr;
        private string ignitionn;
        private string camreaa;

        public dashBoard()
        {
            InitializeComponent();
            bind_deviceList();
        }

        /// <summary>
        /// Only IsSelected raises PropertyChanged; setting any other property after binding does
        /// not refresh the grid.
        /// </summary>
        public class Devicelist : INotifyPropertyChanged
        {
            private bool _IsSelected = false;
            public int logID { get; set; }
            public string power { get; set; }
            public string ignition { get; set; }
            public string camera { get; set; }
            public string location { get; set; }
            public string batteryLevel { get; set; }
            public string assetCode { get; set; }
            public string deviceTime { get; set; }
            public string assetName { get; set; }
            public string speedKPH { get; set; }
            public string latitude { get; set; }
            public string longitude { get; set; }
            public string mileAge { get; set; }

            public bool IsSelected
            {
                get { return _IsSelected; }
                set
                {
                    _IsSelected = value;
                    OnChanged("IsSelected");
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            private void OnChanged(string prop)
            {
                if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }

        }

        public void bind_deviceList()
        {
            // This is set again for each device, so one whose reply has no formatted_address
            // shows "Location".
            string address = "Location";
            List<Devicelist> devicelist = new List<Devicelist>();
            dt = module.selectDeviceList();
            if (dt.Rows.Count > 0)
            {

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    address = "Location";
                    string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToString(dt.Rows[i]["latitude"], CultureInfo.InvariantCulture) + "," + Convert.ToString(dt.Rows[i]["longitude"], CultureInfo.InvariantCulture) + "&sensor=false";
                    // The request runs on the calling thread with no handler here, so a network or
                    // parse failure leaves the method before the grid is rebound.
                    string text = new WebClient().DownloadString(url);
                    XDocument xmlDoc = XDocument.Parse(text);
                    foreach (XElement streetaddress in xmlDoc.Descendants("formatted_address"))
                    {
                        // Only the first formatted_address in the reply is used.
                        address = streetaddress.FirstNode.ToString();
                        break;
                    }
                    int datastring = dt.Rows[i]["rawInputs"].ToString().Length;
                    // A rawInputs shorter than 5 characters marks power, camera and ignition all
                    // "OFF".
                    if (datastring < 5)
                    {
                        powerr = "OFF";
                        camreaa = "OFF";
                        ignitionn = "OFF";
                    }
                    else
                    {
                        // Index 0 is power: "1" means ON and anything else OFF.
                        string power = dt.Rows[i]["rawInputs"].ToString().Substring(0, 1);
                        if (power == "1")
                        {
                            powerr = "ON";
                        }
                        else
                        {
                            powerr = "OFF";
                        }

                        // Index 1 is camera and index 2 ignition, each with "0" as N/A, "1" as ON
                        // and anything else OFF: "10100" gives power ON, camera N/A, ignition ON.
                        string camera = dt.Rows[i]["rawInputs"].ToString().Substring(1, 1);
                        if (camera == "0")
                        {
                            camreaa = "N/A";
                        }
                        else
                        {
                            if (camera == "1")
                            {
                                camreaa = "ON";
                            }
                            else
                            {
                                camreaa = "OFF";
                            }
                        }

                        string ignition = dt.Rows[i]["rawInputs"].ToString().Substring(2, 1);
                        if (ignition == "0")
                        {
                            ignitionn = "N/A";
                        }
                        else
                        {
                            if (ignition == "1")
                            {
                                ignitionn = "ON";
                            }
                            else
                            {
                                ignitionn = "OFF";
                            }
                        }
                    }
                    // logID must hold integer text or Convert.ToInt32 throws; latitude is not set
                    // here, so it stays null.
                    devicelist.Add(new Devicelist
                    {
                        assetCode = dt.Rows[i]["assetCode"].ToString(),
                        assetName = dt.Rows[i]["assetName"].ToString(),
                        deviceTime = dt.Rows[i]["deviceTime"].ToString(),
                        speedKPH = dt.Rows[i]["speedKPH"].ToString(),
                        longitude = dt.Rows[i]["longitude"].ToString(),
                        mileAge = dt.Rows[i]["mileAge"].ToString(),
                        logID = Convert.ToInt32(dt.Rows[i]["logID"].ToString()),
                        batteryLevel = dt.Rows[i]["batteryLevel"].ToString(),
                        location = address,
                        power = powerr,
                        ignition = ignitionn,
                        camera = camreaa,
                    });
                }
                // A new list is bound on every call, so a refresh replaces the rows rather than
                // adding to them.
                dataGrid1.ItemsSource = devicelist;
                  dataGrid1.ScrollIntoView(devicelist);
            }
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            // A refresh repeats the device query and every geocoding request.
            bind_deviceList();
        }

    }
}
