/*
 * Shows the current status of every device for globalClass.userID as a list of circular speed
 * gauges. The constructor loads the status rows, reverse-geocodes each position through the Google
 * geocoding XML service, labels each device ONLINE or UNREACHABLE by its speed, and binds the
 * resulting Game items to listdevicelist. When the control has loaded, each gauge in the item
 * template gets a fresh Game as its DataContext, carrying only the speed it currently shows.
 */
using CircularGauge;
using GMap.NET;
using GMap.NET.WindowsForms.Markers;
using module1Panel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Net;
using System.Windows;
using System.Windows.Controls;

namespace syvonix
{
    /// <summary>
    /// Interaction logic for Report_current_statuses.xaml
    /// </summary>
    public partial class Report_current_statuses : UserControl
    {
        public Report_current_statuses()
        {
            InitializeComponent();
            bind_circularGauges();
           
        }
        module1 mdu = new module1();
        DataTable dt;
        Game g;
        List<Game> game = new List<Game>();
        /// <summary>
        /// Runs from the constructor, so any failure here, including a network error, a reply that
        /// does not parse as XML or a non-numeric coordinate, escapes the constructor.
        /// </summary>
        public void bind_circularGauges()
       {
            dt = mdu.selectGetCurrentStatus(globalClass.userID);
            if (dt.Rows.Count > 0)
            {
                // Location is emptied for each row, so a row whose reply has no
                // formatted_address shows no address.
                String Location = "";
                String connectStatus = "";
                for (int p = 0; p < dt.Rows.Count; p++)
                {
                    Location = "";
                    // Coordinates are parsed in the current culture and written back with the
                    // invariant culture, so the query string always uses '.' as the decimal point.
                    string latlongadd = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToDouble(dt.Rows[p]["latitude"].ToString()).ToString(CultureInfo.InvariantCulture) + "," + Convert.ToDouble(dt.Rows[p]["longitude"].ToString()).ToString(CultureInfo.InvariantCulture) + "&sensor=false";
                    string xmlString = new WebClient().DownloadString(latlongadd);
                    System.Xml.Linq.XDocument xmlElm = System.Xml.Linq.XDocument.Parse(xmlString);
                    foreach (var element in xmlElm.Descendants("formatted_address"))
                    {
                        String address = "" + element.FirstNode;
                        String output = "";
                        // Adds a line break after every comma for display. "A, B, C" becomes "A,\n
                        // B,\n C", keeping the spaces that followed the commas.
                        foreach (char c in address)
                        {
                            output += c;
                            if (c == Convert.ToChar(","))
                            {
                                output = output + "\n";
                            }
                        }
                        Location = output;
                        break;
                    }
                    int skm = Convert.ToInt32(dt.Rows[p]["speedKPH"]);
                    // Speed alone decides the status: a speed that converts to 0 is UNREACHABLE,
                    // and any other value is ONLINE.
                    if (skm == 0)
                    {
                        connectStatus = "UNREACHABLE";
                    }
                    else { connectStatus = "ONLINE"; }
                    // The display strings carry their label prefixes. Score is the numeric speed
                    // that drives the gauge, and Title reads, for example, "40km/h".
                    game.Add(new Game(0) { assetCode = dt.Rows[p]["assetCode"].ToString(), assetName = "Name  :  " + dt.Rows[p]["assetName"].ToString(), assetType = "Type  :  " + dt.Rows[p]["assetType"].ToString(), speedKPH = "Speed  :  " + dt.Rows[p]["speedKPH"].ToString(), displayName = "Device  :  " + dt.Rows[p]["assetName"].ToString(), latitude = dt.Rows[p]["latitude"].ToString(), longitude = dt.Rows[p]["longitude"].ToString(), Title = dt.Rows[p]["speedKPH"].ToString() + "km/h", GPSLocation = "Location:-" + Location, Score = Convert.ToDouble(dt.Rows[p]["speedKPH"]), status = "Status             :-" + connectStatus });
                }
                // The list itself is bound, not a copy. It is filled once, because this method
                // runs only from the constructor.
                listdevicelist.ItemsSource = game;
            }
        }

        private void myGauge1_Loaded(object sender, RoutedEventArgs e)
        {
           
        }
        /// <summary>
        /// Item shown by each gauge. Only Score raises PropertyChanged, so changes to the other
        /// properties after binding do not update the display.
        /// </summary>
        public class Game : INotifyPropertyChanged
        {
            public string assetCode{get; set;}
            public string displayName { get; set; }
            public string assetType{ get; set;}
            public string GPSLocation{get; set;}
            public string deviceTime{get; set;}
            public string assetName{ get; set;}
            public string speedKPH{ get; set;}
            public string latitude {get; set;}
            public string longitude{get; set;}
            public string mileAge { get; set; }
            public String Title { get; set; }
            public String status { get; set; }

            public double Score
            {
                get { return score; }
                set
                {
                    score = value;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Score"));
                    }
                }
            }

            private double score;

            /// <summary>
            /// Score is set through the property, but no handler is attached yet at construction,
            /// so nothing is notified.
            /// </summary>
            public Game(double scr)
            {
                Score = scr;
            }
            public event PropertyChangedEventHandler PropertyChanged;
        }

        /// <summary>
        /// For each list item, finds its ContentPresenter and the gauge named myGauge1 inside the
        /// item template, then reads the value the gauge already shows. The new Game replaces the
        /// bound item as the gauge's DataContext, so that gauge loses the row's other fields and
        /// sees only Score and Title.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            double speed = 0;
            Game[] gaugeItems = new Game[listdevicelist.Items.Count];
            for (int jj = 0; jj < listdevicelist.Items.Count; jj++)
            {
                var presenter = (ContentPresenter)listdevicelist.ItemContainerGenerator.ContainerFromItem(listdevicelist.Items[jj]);
                CircularGaugeControl gauge = presenter.ContentTemplate.FindName("myGauge1", presenter) as CircularGaugeControl;
                speed = Convert.ToDouble(gauge.CurrentValue);
                gaugeItems[jj] = new Game(0);
                gauge.DataContext = gaugeItems[jj];
                // Score is set after the DataContext is assigned, so the PropertyChanged it raises
                // reaches the gauge's bindings.
                gaugeItems[jj].Score = speed;
                gaugeItems[jj].Title = Convert.ToString(speed) + "km/h";
            }
            
        }
     
        private void myGauge1_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
          
        }
    }
}
