/*
 * Shows fleet devices on a GMap.NET map inside a WPF user control and keeps that map current.
 * Device rows come from module1 into dataGrid1 as Devicelist items. Each item whose IsSelected is
 * true and that has coordinates gets an icon marker with a reverse-geocoded address in its
 * tooltip, and when CheckedALLDevice_list draws it, a hyperlink row in the table row group trg. A
 * 25-second DispatcherTimer rebuilds the list, restores the ticks by row position and redraws, but
 * only while chklivetracking is checked. The checkbox handlers, the grid click, the map buttons
 * and the timer all clear or add overlays on the same map, so what is shown depends on which of
 * them ran last.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Input;
using GMap.NET;
using GMap.NET.MapProviders;
using GMap.NET.WindowsForms;
using GMap.NET.WindowsForms.Markers;
using GMap.NET.WindowsForms.ToolTips;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using module1Panel;
using Microsoft.Windows.Controls;
using Xceed.Wpf.Toolkit;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Xml.Linq;
using System.Windows.Threading;

namespace syvonix
{
    /// <summary>
    /// Interaction logic for liveTracking.xaml
    /// </summary>

    public partial class liveTracking : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Data source for the device tables; every database read in this control goes through
        /// SelectAllAssets or selectDeviceList on this instance.
        /// </summary>
        module1 mdu = new module1();
        /// <summary>
        /// Table from the latest bind_deviceList call. It stays unchanged when a later read returns
        /// no rows.
        /// </summary>
        DataTable dt;
        DataTable dt1;
        DataTable dt2;
        /// <summary>
        /// Address line for the marker being built: "Address=" plus the first formatted_address, or
        /// empty. The three drawing methods share it and reset it before each lookup.
        /// </summary>
        string count;
        /// <summary>
        /// Markers drawn by CheckedALLDevice_list, indexed by the same n stored in each table
        /// hyperlink, so hl_Click can find a row's marker. Each redraw restarts at 0 and overwrites
        /// earlier entries. A redraw with more than 10000 markers would run past the end, and that
        /// method's catch would stop it there.
        /// </summary>
        GMapMarkerImage[] marker = new GMapMarkerImage[10000];
        /// <summary>
        /// Holds one device's log fields as text. Every property only stores and returns its
        /// backing string, with no parsing or checks, so speed, heading and time stay unconverted.
        /// </summary>
        public class Device_Log_data
        {
            string _assetcodesuccess;

            public string assetcodesuccess{

                get { return _assetcodesuccess; }
                set { _assetcodesuccess = value; }
            }

             string _assetcodemessage;

            public string assetcodemessage
            {
                get { return _assetcodemessage; }
                set { _assetcodemessage = value; }
            }

            string _deviceTime;

            public string deviceTime
            {
                get { return _deviceTime; }
                set { _deviceTime = value; }
            }

            string _latitude;

            public string latitude
            {
                get { return _latitude; }
                set { _latitude = value; }
            }

            string _longitude;

            public string longitude
            {
                get { return _longitude; }
                set { _longitude = value; }
            }

            string _speedKPH;

            public string speedKPH
            {
                get { return _speedKPH; }
                set { _speedKPH = value; }
            }

            string _heading;

            public string heading
            {
                get { return _heading; }
                set { _heading = value; }
            }

            string _batteryLevel;

            public string batteryLevel
            {
                get { return _batteryLevel; }
                set { _batteryLevel = value; }
            }

            string _mileAge;

            public string mileAge
            {
                get { return _mileAge; }
                set { _mileAge = value; }
            }

            string _rawInputs;

            public string rawInputs
            {
                get { return _rawInputs; }
                set { _rawInputs = value; }
            }
        }

        /// <summary>
        /// Holds a success flag and a message, both as unchecked strings.
        /// </summary>
        public class Device_Log
        {
            string _success;

            public string success
            {
                get { return _success; }
                set { _success = value; }
            }

            string _message;

            public string message
            {
                get { return _message; }
                set { _message = value; }
            }

            

        }

       

        /// <summary>
        /// Posts the user's credentials and the codes of all assets to globalClass.apiUrl with
        /// action=getlivedata, then returns the raw response body as a string without parsing it.
        /// Nothing here catches errors, so a failed connection, or an HTTP error status that makes
        /// GetResponse throw, reaches the caller.
        /// </summary>
        public string Get_Devicecurrenteventlog()
        {
           
          
                // Joins every assetCode with commas, for example rows A1 and B2 give "A1,B2,"
                // before the trim below. An empty table leaves the string empty, so the request is
                // still sent with an empty assetCode.
                string assetCodeList = "";
                DataTable dt = mdu.SelectAllAssets();
                if (dt.Rows.Count > 0)
                {
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        assetCodeList += dt.Rows[i]["assetCode"].ToString() + ",";

                    }
                }
                // Drops only the trailing separator: "A1,B2," becomes "A1,B2".
                assetCodeList = assetCodeList.TrimEnd(',');

                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                // Each value goes through FormEncode, so a comma in the list is sent as %2C, and
                // an & or = inside a password cannot split or add a form field.
                string postData = "userName=" + FormEncode(globalClass.userName) + "&passCode=" + FormEncode(globalClass.password1) + "&apiKey=" + FormEncode(globalClass.apiKey) + "&assetCode=" + FormEncode(assetCodeList) + "&action=getlivedata";

                // ASCII is enough here because FormEncode has already turned every non-ASCII
                // character into %XX escapes.
                byte[] data = encoding.GetBytes(postData);

                // Prepare web request... 
                HttpWebRequest myRequest =
                  (HttpWebRequest)WebRequest.Create(globalClass.apiUrl);

                myRequest.Method = "POST";
                myRequest.ContentType = "application/x-www-form-urlencoded";
                // The length must match the bytes written below, or the request stream rejects the
                // write or the request fails.
                myRequest.ContentLength = data.Length;
                System.IO.Stream newStream = myRequest.GetRequestStream();

                // Send the data. 
                newStream.Write(data, 0, data.Length);
                // The request stream is closed before GetResponse so the body is complete when the
                // request goes out.
                newStream.Close();

                // get response
                HttpWebResponse myResponse = (HttpWebResponse)myRequest.GetResponse();

                String responseString;
                // Disposing the reader also disposes the response stream; the response object
                // itself is not closed here.
                using (System.IO.StreamReader reader = new System.IO.StreamReader(myResponse.GetResponseStream()))
                {
                    responseString = reader.ReadToEnd();
                }

                return responseString;
            
        }

        /// <summary>
        /// Turns any value into form-safe text. Convert.ToString gives text for numbers and other
        /// objects, and Uri.EscapeDataString percent-encodes reserved characters, for example
        /// "a&amp;b=c" becomes "a%26b%3Dc".
        /// </summary>
        private static string FormEncode(object value)
        {
            return Uri.EscapeDataString(Convert.ToString(value) ?? "");
        }
        
        /// <summary>
        /// Builds the map and the grid, then draws the initial markers and starts the refresh
        /// timer. bind_deviceList must run before the ticks and the drawing, because both walk
        /// dataGrid1.ItemsSource.
        /// </summary>
        public liveTracking()
        {
            InitializeComponent();
            // Sets the base view and adds the first, empty overlay before any markers are added.
            refreshmap();
            txtlatitude.Visibility = Visibility.Collapsed;
            txtLongitude.Visibility = Visibility.Collapsed;
            txtmileAge.Visibility = Visibility.Collapsed;
            bind_deviceList();
            // Setting IsChecked to true raises the box's Checked event if it was not already
            // checked. CheckedALLDevice_list then draws only items whose IsSelected is already
            // true.
            chkSelectAll.IsChecked = true;
            CheckedALLDevice_list();
            chklivetracking.IsChecked = true;

            // Clicking a marker toggles its tooltip; btnRefresh_Click removes and re-adds this
            // same handler.
            gMapControl1.OnMarkerClick += new GMap.NET.WindowsForms.MarkerClick(gMapControl1_OnMarkerClick);

            // A DispatcherTimer ticks on the UI thread, so the tick handler can touch the grid and
            // map directly. It also means the synchronous geocode calls during a redraw hold up
            // the UI.
            System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

            dispatcherTimer.Tick += new System.EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 25);
            dispatcherTimer.Start();
           

        }

        /// <summary>
        /// Refreshes positions while live tracking is checked. It remembers which grid rows are
        /// ticked, reloads the list, re-ticks the same positions, then clears the map and table and
        /// redraws through CheckedALLDevice_list. The catch ends the tick silently if any step
        /// throws.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {

            try
            {

                int n = 0;
                // One slot per current grid row: the row index if ticked, -1 if not. Slots not
                // written keep the default 0.
                int[] selectedIndexes = new int[dataGrid1.Items.Count];
                if (chklivetracking.IsChecked == true)
                {
                    dt2 = mdu.selectDeviceList();
                    if (dt2.Rows.Count > 0)
                    {
                        // Loops over the fresh table's row count but reads the old grid items. If
                        // the fresh table has more rows than the grid, Items[n] throws and the
                        // catch ends this tick before anything is redrawn.
                        for (int i = 0; i < dt2.Rows.Count; i++)
                        {

                            // The tick is read from the row's item, which a row scrolled out of
                            // view still has, unlike its cell.
                            if (((Devicelist)dataGrid1.Items[n]).IsSelected == true)
                            {
                                selectedIndexes[n] = n;
                                
                            }
                            else
                            {
                                selectedIndexes[n] = -1;
                            }
                            n++;
                        }

                    }

                    // Replaces every item with new Devicelist objects whose IsSelected is false,
                    // so the ticks recorded above are the only thing carrying the selection over.
                    bind_deviceList();

                    int y = 0;

                    // Overlays are cleared before re-ticking, so markers from the previous tick
                    // are gone even if the redraw below fails.
                    gMapControl1.Overlays.Clear();
                    // Walks the new item count against the old array. A grid that grew since the
                    // last tick makes selectedIndexes[k] throw, which also ends the tick.
                    for (int k = 0; k < dataGrid1.Items.Count; k++)
                    {
                       
                        y = selectedIndexes[k];
                        if (y == -1)
                        {


                        }
                        else {
                            // Makes the recorded row the grid selection, then marks the selected
                            // items, which sets IsSelected on the new item at that position. Ticks
                            // follow row position, not asset code, so if rows come back in another
                            // order the ticks land on other devices.
                            dataGrid1.SelectedItem = dataGrid1.Items[y];

                            foreach (Devicelist asset in dataGrid1.SelectedItems)
                            {
                                asset.IsSelected = true;

                            }
                        }

                      }

                     


                    
                    // The hyperlink table is emptied so the redraw does not add a second set of
                    // rows.
                    trg.Rows.Clear();
                    CheckedALLDevice_list();
                    
                    
                }
                else
                {

                }
            }
            catch (Exception) { }
        }

        



        private void mapControl_OnMapZoomChanged()
        {
        }
      
        /// <summary>
        /// Resets the map to its base state, a fixed point at zoom 10 within 7 to 15 using Google
        /// tiles, and adds one empty overlay. If any map call throws, the user only sees a message
        /// box.
        /// </summary>
        private void refreshmap()
        {

            try {
                // The keyword search is followed by an explicit Position, so the fixed coordinates
                // are what the map ends on.
                gMapControl1.SetCurrentPositionByKeywords("India");
                GMap.NET.PointLatLng point = new GMap.NET.PointLatLng(30.722956, 76.76942);
                gMapControl1.Position = point;
                gMapControl1.Manager.Mode = GMap.NET.AccessMode.ServerAndCache;
                this.gMapControl1.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;
                this.gMapControl1.MinZoom = 7;
                this.gMapControl1.MaxZoom = 15;
                this.gMapControl1.Zoom = 10;
                this.gMapControl1.DragButton = System.Windows.Forms.MouseButtons.Left;
                // The empty overlay only gives the map a layer to draw on; markers are added on
                // separate overlays.
                GMap.NET.WindowsForms.GMapOverlay markerOverlay = new GMap.NET.WindowsForms.GMapOverlay(gMapControl1, "overlay");
                gMapControl1.Overlays.Add(markerOverlay);
               
            }
            
            catch (Exception)
            {
                 System.Windows.MessageBox.Show("map not found");
            }
        }

        /// <summary>
        /// Loads the device list into the grid as Devicelist items with every column kept as text
        /// and IsSelected false. When the table has no rows, ItemsSource is not touched, so the
        /// previous list and its ticks stay on screen.
        /// </summary>
        public void bind_deviceList()
        {
            var _list = new List<Devicelist>();

                    dt = mdu.selectDeviceList();

                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            // A null database value becomes an empty string through ToString. That
                            // empty string is what the drawing methods test for to skip devices
                            // without coordinates.
                            _list.Add(new Devicelist
                            {
                                assetCode = dt.Rows[i]["assetCode"].ToString(),
                                assetName = dt.Rows[i]["assetName"].ToString(),
                                deviceTime = dt.Rows[i]["deviceTime"].ToString(),
                                speedKPH = dt.Rows[i]["speedKPH"].ToString(),
                                latitude = dt.Rows[i]["latitude"].ToString(),
                                longitude = dt.Rows[i]["longitude"].ToString(),
                                mileAge = dt.Rows[i]["mileAge"].ToString(),
                                rawInputs = dt.Rows[i]["rawInputs"].ToString()

                            });
                        }

                        // Assigning a new list discards the old Devicelist objects, including
                        // their IsSelected values.
                        dataGrid1.ItemsSource = _list;
                        dataGrid1.ScrollIntoView(_list);
                    }
        }
        /// <summary>
        /// Grid row model. Only IsSelected raises PropertyChanged, so only that value updates the
        /// grid when code changes it. The text fields are set once when bind_deviceList builds the
        /// item.
        /// </summary>
        public class Devicelist : INotifyPropertyChanged
        {

            bool _IsSelected = false;

            public string assetCode{get;set;}
            public string deviceTime { get; set; }
            public string assetName { get; set; }
            public string speedKPH { get; set; }
            public string latitude { get; set; }
            public string longitude { get; set; }
            public string mileAge { get; set; }
            public string rawInputs { get; set; }

            /// <summary>
            /// Every assignment raises the event, even when the value does not change.
            /// </summary>
            public bool IsSelected
            {
                get
                {
                    return this._IsSelected;
                }
                set
                {
                    this._IsSelected = value;
                    this.OnChanged("IsSelected");
                }
            }
            public event PropertyChangedEventHandler PropertyChanged;
            private void OnChanged(string prop)
            {
                if (this.PropertyChanged != null)
                    this.PropertyChanged(this, new PropertyChangedEventArgs(prop));
            }

        }

        

        private void dataGrid2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }



        /// <summary>
        /// Draws a marker on its own overlay for each ticked device with coordinates, and adds a
        /// matching icon-and-hyperlink row to trg. It does not clear the map or trg, so callers
        /// clear both first. The first exception, such as an unparsable coordinate or geocode
        /// reply, ends the loop through the outer catch. Devices already drawn stay, and the rest
        /// are skipped.
        /// </summary>
        public void CheckedALLDevice_list()
        {
            try
            {
                string str;
                str = System.IO.Directory.GetCurrentDirectory();
                string path1 = System.IO.Path.GetDirectoryName(str);
                // Images are read from two folders above the working directory: for example
                // C:\app\bin\Debug gives C:\app, then C:\app/images/stop.png.
                string path = System.IO.Path.GetDirectoryName(path1);
                int n = 0;
                gMapControl1.SetCurrentPositionByKeywords("India");
                foreach (Devicelist variable in dataGrid1.ItemsSource)
                {

                    // A vehicle with no coordinates yet is left off the map.
                    if (variable.IsSelected == true && variable.latitude != "" && variable.longitude != "")
                    {
                            // These settings are reapplied for every drawn device, so after any
                            // redraw the map sits at zoom 7 within 3 to 18, whatever zoom
                            // refreshmap set.
                            this.gMapControl1.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;
                            this.gMapControl1.MinZoom = 3;
                            this.gMapControl1.MaxZoom = 18;
                            this.gMapControl1.Zoom = 7;
                            gMapControl1.Manager.Mode = GMap.NET.AccessMode.ServerAndCache;
                            GMapOverlay markerOverlay = new GMap.NET.WindowsForms.GMapOverlay(gMapControl1, "overlay");
                            GMap.NET.PointLatLng point = new GMap.NET.PointLatLng(Convert.ToDouble(variable.latitude), Convert.ToDouble(variable.longitude));

                            BitmapImage myIconUri;
                            System.Drawing.Bitmap myIconUri2;
                            // The stop icon is used only for the exact text "0". Any other text,
                            // such as "0.0" or an empty speed, gets the moving icon.
                            if (variable.speedKPH == "0")
                            {
                                myIconUri = new BitmapImage(new Uri(path + "/images/stop.png"));
                                myIconUri2 = new System.Drawing.Bitmap(path + "/images/stop.png");
                                marker[n] = new GMapMarkerImage(point, myIconUri2);
                            }
                            else
                            {
                                myIconUri = new BitmapImage(new Uri(path + @"/images/statusicon.png"));
                                myIconUri2 = new System.Drawing.Bitmap(path + @"/images/statusicon.png");
                                marker[n] = new GMapMarkerImage(point, myIconUri2);
                            }

                            // The coordinates are parsed and then written back with the invariant
                            // culture, so the URL always carries dot decimals, for example
                            // latlng=30.722956,76.76942.
                            string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToDouble(variable.latitude).ToString(CultureInfo.InvariantCulture) + "," + Convert.ToDouble(variable.longitude).ToString(CultureInfo.InvariantCulture) + "&sensor=false";
                            count = "";
                            // Each device makes a synchronous HTTP call on the UI thread. A
                            // WebException only leaves the address empty, but a reply that is not
                            // valid XML throws past this catch and ends the redraw.
                            try
                            {
                                string result = new System.Net.WebClient().DownloadString(url);
                                XDocument xmlResult = XDocument.Parse(result);

                                // select first address
                                foreach (XElement res in xmlResult.Descendants("formatted_address"))
                                {
                                    // count is a field, emptied before each lookup, so a response
                                    // with no formatted_address, or a failed lookup, leaves it empty.
                                    count = "Address=" + res.FirstNode;
                                    break;
                                }
                            }
                            catch (WebException) { }
     

                            // The tooltip lists name, time, speed, distance and raw coordinates,
                            // with the address as its last line when the lookup found one.
                            marker[n].ToolTipText = "Name:" + variable.assetName + "\r\nDate/Time:" + variable.deviceTime + "\r\nSpeed:" + variable.speedKPH + "\r\nDistance:" + variable.mileAge + "\r\nLocation:" + variable.latitude + "/" + variable.longitude + "\r\n" + count ;
                            markerOverlay.Markers.Add(marker[n]);
                            // Tooltips start hidden, and a marker click or the row's hyperlink
                            // switches them on.
                            marker[n].ToolTipMode = MarkerTooltipMode.Never;
                            gMapControl1.MarkersEnabled = true;
                            gMapControl1.Overlays.Add(markerOverlay);

                            System.Windows.Controls.Image image = new System.Windows.Controls.Image { Source = myIconUri, Width = 20, Height = 20 };
                            InlineUIContainer container = new InlineUIContainer(image);


                            //table section, Inline command
                            TableRow gridrow = new TableRow();
                            // The row is added before its cell is filled, and it is added in the
                            // same order n counts markers, so row i links to marker[i].
                            trg.Rows.Add(gridrow);

                            Paragraph paragraph = new Paragraph(container);

                            TextBlock text = new TextBlock();
                            Hyperlink myHyperlink = new Hyperlink(new Run(variable.assetName));
                            // n counts only devices that were drawn, so this value indexes marker
                            // even when devices before it were skipped.
                            myHyperlink.CommandParameter = n;
                            myHyperlink.Click += new System.Windows.RoutedEventHandler(hl_Click);
                            text.Inlines.Add(myHyperlink);
                            paragraph.Inlines.Add(text);
                            TableCell cl = new TableCell(paragraph);
                            cl.ColumnSpan = 3;
                            cl.Style = (Style)Resources["ProductNameStyle"];
                            gridrow.Cells.Add(cl);

                           n++;

                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shows or hides the tooltip of the marker whose index the clicked hyperlink carries, then
        /// refreshes so the change appears at once. It relies on marker still holding the markers
        /// from the redraw that built these hyperlinks.
        /// </summary>
        private void hl_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Documents.Hyperlink hl = (System.Windows.Documents.Hyperlink)sender;
            int n = Convert.ToInt32(hl.CommandParameter);
            if (marker[n].ToolTipMode == MarkerTooltipMode.Never)
            {
                marker[n].ToolTipMode = MarkerTooltipMode.Always;
            }
            else
            {
                marker[n].ToolTipMode = MarkerTooltipMode.Never;
            }

            gMapControl1.Refresh();
           
           
           
        }
        
        /// <summary>
        /// Ticks every device and draws a marker with a rounded tooltip for each one with
        /// coordinates. It uses a local array, not the marker field, and adds no rows to trg.
        /// Overlays already on the map are kept, and the first exception ends the loop silently.
        /// </summary>
        private void chkSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                string str;
                str = System.IO.Directory.GetCurrentDirectory();
                string path1 = System.IO.Path.GetDirectoryName(str);
                string path = System.IO.Path.GetDirectoryName(path1);
                System.Drawing.Bitmap myIconUri2;
                int n=0;
                
                // Sized to the item count, which is enough because n grows at most once per item.
                GMapMarkerImage[] markers = new GMapMarkerImage[dataGrid1.Items.Count];
                gMapControl1.SetCurrentPositionByKeywords("India");
                

                foreach (Devicelist variable in dataGrid1.ItemsSource)
                {
                    variable.IsSelected = true;
                    // A vehicle with no coordinates yet is left off the map.
                    if (variable.latitude == "" || variable.longitude == "")
                        continue;

                    this.gMapControl1.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;
                    this.gMapControl1.MinZoom = 3;
                    this.gMapControl1.MaxZoom = 18;
                    this.gMapControl1.Zoom = 7;
                    gMapControl1.Manager.Mode = GMap.NET.AccessMode.ServerAndCache;

                    
                    GMapOverlay markerOverlay = new GMap.NET.WindowsForms.GMapOverlay(gMapControl1, "overlay");
                    GMap.NET.PointLatLng point = new GMap.NET.PointLatLng(Convert.ToDouble(variable.latitude), Convert.ToDouble(variable.longitude));


                   
                     if (variable.speedKPH == "0")
                    {
                       
                        myIconUri2 = new System.Drawing.Bitmap(path + "/images/stop.png");
                        markers[n] = new GMapMarkerImage(point, myIconUri2);
                    }
                    else
                    {
                        myIconUri2 = new System.Drawing.Bitmap(path + @"/images/statusicon.png");
                        markers[n] = new GMapMarkerImage(point, myIconUri2);
                       
                    }


                     string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToDouble(variable.latitude).ToString(CultureInfo.InvariantCulture) + "," + Convert.ToDouble(variable.longitude).ToString(CultureInfo.InvariantCulture) + "&sensor=false";
                    count = "";
                    try
                    {
                        string result = new System.Net.WebClient().DownloadString(url);
                        XDocument xmlResult = XDocument.Parse(result);

                        // select first address
                        foreach (XElement res in xmlResult.Descendants("formatted_address"))
                        {
                            count = "Address=" + res.FirstNode;
                            break;
                        }
                    }
                    catch (WebException) { }

                     // The rounded tooltip is set here and not in CheckedALLDevice_list, and
                     // ToolTipMode is left unchanged, so these markers keep the library's default
                     // tooltip behaviour.
                     markers[n].ToolTip = new GMapRoundedToolTip(markers[n]);

                     markers[n].ToolTipText = "Name:" + variable.assetName + "\r\nDate/Time:" + variable.deviceTime + "\r\nSpeed:" + variable.speedKPH + "\r\nDistance:" + variable.mileAge + "\r\nLocation:" + variable.latitude + "/" + variable.longitude + "\r\n" + count;
                     markerOverlay.Markers.Add(markers[n]);


                    gMapControl1.MarkersEnabled = true;
                    gMapControl1.Overlays.Add(markerOverlay);
                    n++;

                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Unticks every device and clears all overlays, then refreshmap puts back the base view
        /// and an empty overlay. Refresh repaints at once instead of waiting for the next redraw.
        /// </summary>
        private void chkSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            gMapControl1.Overlays.Clear();
            foreach (Devicelist variable in dataGrid1.ItemsSource)
            {
                variable.IsSelected = false;
            }
            
            refreshmap();
             gMapControl1.Refresh();
            
        }

        /// <summary>
        /// Timer from the latest refresh click, kept so the next click can stop it. It is null
        /// until the first click.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer1;

        /// <summary>
        /// Starts one more 25-second timer next to the one from the constructor, in place of the
        /// one an earlier click started. Nothing is redrawn until the next tick.
        /// </summary>
        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
           
            // Subscribed once: the handler is taken off first, so each marker click toggles once.
            gMapControl1.OnMarkerClick -= new GMap.NET.WindowsForms.MarkerClick(gMapControl1_OnMarkerClick);
            gMapControl1.OnMarkerClick += new GMap.NET.WindowsForms.MarkerClick(gMapControl1_OnMarkerClick);
            // The timer of an earlier click is stopped, so at most one runs beside the constructor's.
            if (dispatcherTimer1 != null)
                dispatcherTimer1.Stop();
            dispatcherTimer1 = new System.Windows.Threading.DispatcherTimer();
            dispatcherTimer1.Tick += new System.EventHandler(dispatcherTimer_Tick);
            dispatcherTimer1.Interval = new TimeSpan(0, 0, 25);
            dispatcherTimer1.Start();

        }

        /// <summary>
        /// Switches the tiles back to Google and adds another empty overlay. Existing marker
        /// overlays stay, and so do the zoom limits set by the last redraw.
        /// </summary>
        private void btn_map_Click(object sender, RoutedEventArgs e)
        {
            this.gMapControl1.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;
            gMapControl1.Manager.Mode = GMap.NET.AccessMode.ServerAndCache;
            GMapOverlay markerOverlay = new GMap.NET.WindowsForms.GMapOverlay(gMapControl1, "overlay");
            gMapControl1.MarkersEnabled = true;
            gMapControl1.Overlays.Add(markerOverlay);
        }

        /// <summary>
        /// Switches to Bing hybrid imagery and caps zoom at 15. A later redraw resets MaxZoom to
        /// 18.
        /// </summary>
        private void btn_sattelite_Click(object sender, RoutedEventArgs e)
        {
           
            this.gMapControl1.MapProvider = GMap.NET.MapProviders.GMapProviders.BingHybridMap;
            this.gMapControl1.MaxZoom = 15;
            this.gMapControl1.CanDragMap = true;
            gMapControl1.Manager.Mode = GMap.NET.AccessMode.ServerAndCache;
            GMap.NET.WindowsForms.GMapOverlay markerOverlay = new GMap.NET.WindowsForms.GMapOverlay(gMapControl1, "OverlayOne");
            gMapControl1.MarkersEnabled = true;

            gMapControl1.Overlays.Add(markerOverlay);
            

        }

       

        private void dataGrid1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Flips the tick of each selected row and redraws everything after each flip. The first
        /// column's checkbox decides the direction: ticked means all selected rows are unticked,
        /// otherwise all are ticked. An error, including a checkbox that cannot be found, shows
        /// "error3".
        /// </summary>
        private void dataGrid1_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                GMapMarker[] gmapmarkerlist = new GMapMarker[dataGrid1.Items.Count];
                if (dataGrid1.SelectedIndex > -1)
                {
                    // CurrentItem, not SelectedIndex, picks the row whose checkbox is read, so the
                    // direction follows the cell last focused.
                    int items = dataGrid1.Items.IndexOf(dataGrid1.CurrentItem);

                    // GetCellContent returns null for a row that is not realized, for example one
                    // scrolled out of view. The null then fails at IsChecked and lands in the
                    // catch.
                    System.Windows.Controls.CheckBox checkbox = dataGrid1.Columns[0].GetCellContent(dataGrid1.Items[items]) as System.Windows.Controls.CheckBox;

                    if (checkbox.IsChecked == true)
                    {

                        foreach (var item in dataGrid1.SelectedItems)
                        {

                            Devicelist device = (Devicelist)item;

                            device.IsSelected = false;
                            // The clear and redraw run once per selected row, so selecting three
                            // rows redraws three times, with a geocode call for every drawn device
                            // each time.
                            gMapControl1.Overlays.Clear();
                            trg.Rows.Clear();
                            CheckedALLDevice_list();

                        }
                    }
                    else
                    {

                        foreach (var item in dataGrid1.SelectedItems)
                        {
                            Devicelist device = (Devicelist)item;

                            device.IsSelected = true;
                            gMapControl1.Overlays.Clear();
                            trg.Rows.Clear();
                            CheckedALLDevice_list();
                        }
                       

                    }
                }
            }
            catch (Exception) { System.Windows.MessageBox.Show("error3"); }
        }


        /// <summary>
        /// Toggles only between Never and Always. A marker in any other mode, such as one drawn by
        /// the checkbox handlers with its mode left unset, goes to Never on its first click.
        /// </summary>
        public void gMapControl1_OnMarkerClick(GMap.NET.WindowsForms.GMapMarker item, System.Windows.Forms.MouseEventArgs e)
        {

            if (item.ToolTipMode == MarkerTooltipMode.Never)
            {
                item.ToolTipMode = MarkerTooltipMode.Always;
            }
            else
            {
                item.ToolTipMode = MarkerTooltipMode.Never;
            }
            
        }


        /// <summary>
        /// Same drawing as chkSelectAll_Checked: every device is ticked and drawn with a rounded
        /// tooltip into a local array. Here, though, an exception is shown to the user in full
        /// instead of being dropped. Checking this box is also what lets the timer redraw on each
        /// tick.
        /// </summary>
        private void chklivetracking_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                string str;
                str = System.IO.Directory.GetCurrentDirectory();
                string path1 = System.IO.Path.GetDirectoryName(str);
                string path = System.IO.Path.GetDirectoryName(path1);
                System.Drawing.Bitmap myIconUri2;
                int n = 0;

                GMapMarkerImage[] markers = new GMapMarkerImage[dataGrid1.Items.Count];
                gMapControl1.SetCurrentPositionByKeywords("India");


                foreach (Devicelist variable in dataGrid1.ItemsSource)
                {
                    variable.IsSelected = true;
                    // A vehicle with no coordinates yet is left off the map.
                    if (variable.latitude == "" || variable.longitude == "")
                        continue;

                    this.gMapControl1.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;
                    this.gMapControl1.MinZoom = 3;
                    this.gMapControl1.MaxZoom = 18;
                    this.gMapControl1.Zoom = 7;
                    gMapControl1.Manager.Mode = GMap.NET.AccessMode.ServerAndCache;


                    GMapOverlay markerOverlay = new GMap.NET.WindowsForms.GMapOverlay(gMapControl1, "overlay");
                    GMap.NET.PointLatLng point = new GMap.NET.PointLatLng(Convert.ToDouble(variable.latitude), Convert.ToDouble(variable.longitude));



                    if (variable.speedKPH == "0")
                    {

                        myIconUri2 = new System.Drawing.Bitmap(path + "/images/stop.png");
                        markers[n] = new GMapMarkerImage(point, myIconUri2);
                    }
                    else
                    {
                        myIconUri2 = new System.Drawing.Bitmap(path + @"/images/statusicon.png");
                        markers[n] = new GMapMarkerImage(point, myIconUri2);

                    }


                    string url = "http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + Convert.ToDouble(variable.latitude).ToString(CultureInfo.InvariantCulture) + "," + Convert.ToDouble(variable.longitude).ToString(CultureInfo.InvariantCulture) + "&sensor=false";
                    count = "";
                    try
                    {
                        string result = new System.Net.WebClient().DownloadString(url);
                        XDocument xmlResult = XDocument.Parse(result);

                        // select first address
                        foreach (XElement res in xmlResult.Descendants("formatted_address"))
                        {
                            count = "Address=" + res.FirstNode;
                            break;
                        }
                    }
                    catch (WebException) { }

                    markers[n].ToolTip = new GMapRoundedToolTip(markers[n]);
                    markers[n].ToolTipText = "Name:" + variable.assetName + "\r\nDate/Time:" + variable.deviceTime + "\r\nSpeed:" + variable.speedKPH + "\r\nDistance:" + variable.mileAge + "\r\nLocation:" + variable.latitude + "/" + variable.longitude + "\r\n" + count;
                    markerOverlay.Markers.Add(markers[n]);
                   
                    gMapControl1.MarkersEnabled = true;
                    gMapControl1.Overlays.Add(markerOverlay);
                    n++;

                }
            }
            catch (Exception ex) { System.Windows.MessageBox.Show("message=" + ex); }
        }

        /// <summary>
        /// Clears the markers and resets the view. With the box unchecked, each tick skips its
        /// work, so the map stays empty until the box is checked or another handler draws again.
        /// </summary>
        private void chklivetracking_Unchecked(object sender, RoutedEventArgs e)
        {
            gMapControl1.Overlays.Clear();
            refreshmap();
            gMapControl1.Refresh();
        }

        /// <summary>
        /// The cast drops any fraction first: zoom 7.6 becomes 8, and 7 becomes 8.
        /// </summary>
        private void btn_Zoom_Click(object sender, RoutedEventArgs e)
        {
            this.gMapControl1.Zoom = (int)gMapControl1.Zoom + 1;
        }

        /// <summary>
        /// Rounds up, then steps down one: 7.6 becomes (int)8.59 = 8, then 7, and a whole 7 becomes
        /// (int)7.99 = 7, then 6.
        /// </summary>
        private void btn_Zoomout_Click(object sender, RoutedEventArgs e)
        {
            this.gMapControl1.Zoom = (int)(gMapControl1.Zoom + 0.99) - 1;
        }


        
    }
}
