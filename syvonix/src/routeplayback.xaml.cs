/*
 * Shows a tracked asset's recorded route for a chosen time window. A device is picked from a combo
 * box, and btnSubmit_Click reads that device's positions from a MySQL archive table, thins them
 * into routelist1 and lists them as rows with icons and hyperlinks in the row group trg.
 * Btn_Play_Click draws every entry of routelist1 on the GMap control as an icon marker, joins them
 * with a red route line, and stores each marker in the marker array at the entry's index. Clicking
 * a listed row runs hl_Click, which redraws the same markers with tooltips that include a
 * reverse-geocoded address, then toggles the tooltip of the marker whose index the row carries.
 * routelist1 and marker are shared state, so a submit has to fill the list before play or row
 * clicks have anything to draw, and list index, hyperlink CommandParameter and marker index must
 * stay aligned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using GMap.NET;
using GMap.NET.WindowsForms;
using System.Windows.Controls.Primitives;
using System.Data;
using System.Net;
using System.Xml.Linq;

namespace syvonix
{
    /// <summary>
    /// Interaction logic for routePlayback.xaml
    /// </summary>
    public partial class routePlayback : UserControl
    {
        /// <summary>
        /// Source of the device list; only selectDeviceList is called on it here.
        /// </summary>
        module1Panel.module1 module = new module1Panel.module1();
        /// <summary>
        /// Device table bound to cmbDeviceList; its DefaultView rows supply assetName for display
        /// and assetCode as the selected value.
        /// </summary>
        private DataTable dt;
        /// <summary>
        /// Rows of the last route query, ordered by deviceTime; each submit replaces it with a new
        /// table.
        /// </summary>
        private DataTable dt1;
        /// <summary>
        /// Holds the last "Address=..." text built from a geocoding reply in hl_Click and appended
        /// to every marker tooltip. btnSubmit_Click declares a local int with the same name that
        /// hides this field inside that method.
        /// </summary>
        private String count;
        /// <summary>
        /// One kept position of the route, copied from a query row with every value except
        /// assetCode held as text; the text is parsed back to numbers when icons are chosen or map
        /// points are built.
        /// </summary>
        public class routelist
        {
            public int routeID = 0;
            public int assetCode { get; set; }
            public string deviceTime { get; set; }
            public string assetName { get; set; }
            public string speedKPH { get; set; }
            public string latitude { get; set; }
            public string longitude { get; set; }
        }
        /// <summary>
        /// Thinned route of the current submit, in deviceTime order. Its index is the marker index
        /// in marker and the CommandParameter of each listed hyperlink, so adding or removing
        /// entries anywhere but the submit loop would misalign rows and markers.
        /// </summary>
        List<routelist> routelist1 = new List<routelist>();
        public routePlayback()
        {
            // Must run first, because the two calls below use cmbDeviceList and gMapControl1,
            // which the XAML creates.
            this.InitializeComponent();
            
            // The device list is bound before the map is set up, so the first device is already
            // selected when the control appears.
            bindDeviceName();
            refreshmap();
           
           
        }
        public void bindDeviceName()
        {
            dt = module.selectDeviceList();
            // With no rows the combo stays unbound and SelectedValue stays null.
            if (dt.Rows.Count > 0)
            {
                this.cmbDeviceList.ItemsSource = dt.DefaultView;
                this.cmbDeviceList.DisplayMemberPath = "assetName";
                this.cmbDeviceList.SelectedValuePath = "assetCode";
                // Preselects the first device so a submit without a manual choice still has an
                // asset code.
                this.cmbDeviceList.SelectedItem = dt.DefaultView[0];
            }
        }
        /// <summary>
        /// Initial map setup: fixed centre at zoom 10 within 7 to 15, tiles from server with local
        /// cache, dragging with the left button, and one empty overlay named "overlay" with markers
        /// enabled.
        /// </summary>
        void refreshmap()
        {
            this.gMapControl1.Position = new GMap.NET.PointLatLng(30.722956, 76.769420);
            // ServerAndCache fetches tiles from the tile server and keeps them in the local cache
            // for reuse.
            this.gMapControl1.Manager.Mode = GMap.NET.AccessMode.ServerAndCache;
            this.gMapControl1.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;
            this.gMapControl1.MinZoom = 7;
            this.gMapControl1.MaxZoom = 15;
            this.gMapControl1.Zoom = 10;
            // gMapControl1 is the WindowsForms GMap control, so its mouse settings take
            // System.Windows.Forms types.
            this.gMapControl1.DragButton = System.Windows.Forms.MouseButtons.Left;
            GMap.NET.WindowsForms.GMapOverlay markers = new GMap.NET.WindowsForms.GMapOverlay(this.gMapControl1, "overlay"); // create layer
            this.gMapControl1.MarkersEnabled = true;

            this.gMapControl1.Overlays.Add(markers); // add layer
        }

        /// <summary>
        /// Returns to the street map with the same centre and zoom range as refreshmap but with
        /// markers turned off; existing overlays stay in the collection and one more empty overlay
        /// named "overlay" is added.
        /// </summary>
        private void btn_map_Click(object sender, RoutedEventArgs e)
        {
            this.gMapControl1.Position = new GMap.NET.PointLatLng(30.722956, 76.769420);
            this.gMapControl1.Manager.Mode = GMap.NET.AccessMode.ServerAndCache;
            this.gMapControl1.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;
            this.gMapControl1.MinZoom = 7;
            this.gMapControl1.MaxZoom = 15;
            this.gMapControl1.Zoom = 10;
            this.gMapControl1.DragButton = System.Windows.Forms.MouseButtons.Left;
            GMap.NET.WindowsForms.GMapOverlay markers = new GMap.NET.WindowsForms.GMapOverlay(this.gMapControl1, "overlay"); // create layer
            this.gMapControl1.MarkersEnabled = false;

            this.gMapControl1.Overlays.Add(markers); // add layer
        }

        /// <summary>
        /// Switches tiles to the hybrid satellite provider while keeping the current centre and
        /// zoom. Only MaxZoom is reset to 15; MinZoom is left as it was, so after a play it is
        /// still 3.
        /// </summary>
        private void btn_sattelite_Click(object sender, RoutedEventArgs e)
        {
            gMapControl1.MapProvider = GMap.NET.MapProviders.GMapProviders.BingHybridMap;
            gMapControl1.MaxZoom = 15; //maximum zoom level of Gmap
            gMapControl1.CanDragMap = true; // dragging of Gmap is on
            gMapControl1.Manager.Mode = GMap.NET.AccessMode.ServerAndCache; // mode of Gmap is set to access most recent data from server and remaining from cache. 
            GMap.NET.WindowsForms.GMapOverlay markers = new GMap.NET.WindowsForms.GMapOverlay(gMapControl1, "OverlayOne"); // create layer
            gMapControl1.MarkersEnabled = true; // markers are enabled.

            gMapControl1.Overlays.Add(markers); // add layer
        }

        /// <summary>
        /// Loads and lists the route for the selected device and window. It clears the previous
        /// list, overlays and table rows, builds the window strings, queries one archive table,
        /// thins the rows into routelist1 and adds one table row per kept entry. It draws nothing
        /// on the map; Btn_Play_Click does that from routelist1.
        /// </summary>
        private void btnSubmit_Click(object sender, RoutedEventArgs e)
        {

            // Clearing all three together keeps list, map and table showing the same submit; a
            // failure later in the method leaves them empty or partly filled.
            routelist1.Clear();
            gMapControl1.Overlays.Clear();
            trg.Rows.Clear();
            // cmbDeviceList.Text is the displayed assetName of the selected row.
            lbl_assetName.Content="Asset Name :-"+ cmbDeviceList.Text;
            string directoryName = "";
            directoryName = System.IO.Directory.GetCurrentDirectory();

            // Images are read from two directory levels above the working directory: a working
            // directory of X\bin\Debug makes strWorkPath4 equal X, and icons are loaded from
            // X\images.
            string strWorkPath = System.IO.Path.GetDirectoryName(directoryName);
            string strWorkPath4 = System.IO.Path.GetDirectoryName(strWorkPath);
            int count = 0;
            // Only the time of day is taken from the time pickers; the HH:mm:ss format below drops
            // their date part.
            DateTime startTime1 = Convert.ToDateTime(tpFrom.Value);
            DateTime endTime1 = Convert.ToDateTime(tpTo.Value);
            string tpFrom1 = startTime1.ToString("HH:mm:ss");
            string tpTo1 = endTime1.ToString("HH:mm:ss");

            // An empty date picker stops here with a message.
            if (string.IsNullOrEmpty(dtpFrom.Text) || string.IsNullOrEmpty(dtpTo.Text))
            {
                MessageBox.Show("please enter the correct information!");
                return;
            }
            // Only the date part of the date pickers is kept, through the yyyy-MM-dd format;
            // Convert.ToDateTime parses the text with the current culture and throws if it is not
            // a date.
            DateTime startTime = Convert.ToDateTime(dtpFrom.Text);
            DateTime endTime = Convert.ToDateTime(dtpTo.Text);
            string startDate = startTime.ToString("yyyy-MM-dd");
            string endDate = endTime.ToString("yyyy-MM-dd");

            // Joins each date with its picker time, so a From time of 08:30:00 gives "yyyy-MM-dd
            // 08:30:00" with the From date filled in; both strings are passed as query parameters.
            string start_DateTime = startDate + " " + tpFrom1;
            string end_DateTime = endDate + " " + tpTo1;
            DateTime tomorrowDate = startTime.AddDays(1);

            string tomorrowDate1 = tomorrowDate.ToString("yyyyMMdd");
           
            BitmapImage bmi;
            // SelectedValue is the assetCode column because of SelectedValuePath; with nothing
            // selected it is null and ToString throws.
            string assetCode = cmbDeviceList.SelectedValue.ToString();
            
            string myConnectionString = "server=localhost;database=syvonix4;uid=root;pwd=YOUR_DB_PASSWORD;";
            MySql.Data.MySqlClient.MySqlConnection conn = new MySql.Data.MySqlClient.MySqlConnection(myConnectionString);
            conn.Open();
            // The table name is pelbetia_archived plus the day after the From date as yyyyMMdd. A
            // From date on the 4th reads the table for the 5th, and one on the 31st rolls over to
            // the 1st of the next month. Only that one table is read. The To date and both times
            // only bound deviceTime, and both bounds are exclusive.
            string strQuery1 = "SELECT logID, logTime,assetCode,deviceTime,latitude,latitudePole,longitude,longitudePole,speedKPH,heading,batteryLevel,mileAge,assetName,displayName,rawInputs FROM pelbetia_archived" + tomorrowDate1 + " WHERE assetCode=@assetCode && deviceTime >@startDateTime && deviceTime <@endDateTime ORDER BY deviceTime ASC;";
            MySql.Data.MySqlClient.MySqlCommand MyCommand1 = new MySql.Data.MySqlClient.MySqlCommand(strQuery1, conn);
            // The three values go in as parameters; only the table suffix is concatenated into the
            // text, and it comes from a yyyyMMdd format, so it holds digits only.
            MyCommand1.Parameters.AddWithValue("@assetCode", assetCode);
            MyCommand1.Parameters.AddWithValue("@startDateTime", start_DateTime);
            MyCommand1.Parameters.AddWithValue("@endDateTime", end_DateTime);
            MySql.Data.MySqlClient.MySqlDataAdapter MyAdapter1 = new MySql.Data.MySqlClient.MySqlDataAdapter(MyCommand1);
            dt1 = new DataTable();
            // Rows arrive ordered by deviceTime, which the thinning below relies on for its first
            // and last entries and for stop runs.
            MyAdapter1.Fill(dt1);
            conn.Close();


            // With no rows only a message is shown; routelist1 and the table stay empty from the
            // clearing at the start.
            if (dt1.Rows.Count > 0)
            {
                int i = 0;
                int dr = dt1.Rows.Count;
                string latitude1 = "";
                string longitude1 = "";
                int k = 0;

                // Thinning: the first and last rows are always kept. A middle row at speed 0 is
                // kept only while k is 0, and then k becomes 1, so a stop run keeps only its first
                // row. A middle row above 2 km/h is kept and clears k. Speeds above 0 up to 2 are
                // dropped and leave k unchanged. Speeds 5,0,0,1,0,3,0 keep rows 0, 1, 5 and 6: row
                // 4's zero is dropped because row 3's speed of 1 did not clear k.
                for (i = 0; i < dt1.Rows.Count; i++)
                {
                    if (i == 0)
                    {
                        // With a single row only this branch runs, because i == 0 is tested before
                        // the last-row case, so the list gets one entry.
                        this.routelist1.Add(new routelist(){ assetCode = Convert.ToInt32(dt1.Rows[i]["assetCode"]), 
                            assetName = dt1.Rows[i]["assetName"].ToString(), 
                            deviceTime = dt1.Rows[i]["deviceTime"].ToString(), 
                            speedKPH = dt1.Rows[i]["speedKPH"].ToString(), 
                            latitude = dt1.Rows[i]["latitude"].ToString(), 
                            longitude = dt1.Rows[i]["longitude"].ToString() });

                      latitude1 = dt1.Rows[i]["latitude"].ToString();
                      longitude1 = dt1.Rows[i]["longitude"].ToString();
                      count++;

                    }
                    else if (i == dt1.Rows.Count - 1)
                    {
                        this.routelist1.Add(new routelist()
                        {
                            assetCode = Convert.ToInt32(dt1.Rows[i]["assetCode"]),
                            assetName = dt1.Rows[i]["assetName"].ToString(),
                            deviceTime = dt1.Rows[i]["deviceTime"].ToString(),
                            speedKPH = dt1.Rows[i]["speedKPH"].ToString(),
                            latitude = dt1.Rows[i]["latitude"].ToString(),
                            longitude = dt1.Rows[i]["longitude"].ToString()
                        });
                        count++;
                    }
                    else
                    {
                        if (Convert.ToDouble(dt1.Rows[i]["speedKPH"]) == 0 && k == 0)
                        {
                            k++;
                            this.routelist1.Add(new routelist()
                            {
                                assetCode = Convert.ToInt32(dt1.Rows[i]["assetCode"]),
                                assetName = dt1.Rows[i]["assetName"].ToString(),
                                deviceTime = dt1.Rows[i]["deviceTime"].ToString(),
                                speedKPH = dt1.Rows[i]["speedKPH"].ToString(),
                                latitude = dt1.Rows[i]["latitude"].ToString(),
                                longitude = dt1.Rows[i]["longitude"].ToString()
                            });
                            count++;
                        }
                        else if (Convert.ToDouble(dt1.Rows[i]["speedKPH"]) > 2)
                        {
                            k = 0;
                            this.routelist1.Add(new routelist()
                            {
                                assetCode = Convert.ToInt32(dt1.Rows[i]["assetCode"]),
                                assetName = dt1.Rows[i]["assetName"].ToString(),
                                deviceTime = dt1.Rows[i]["deviceTime"].ToString(),
                                speedKPH = dt1.Rows[i]["speedKPH"].ToString(),
                                latitude = dt1.Rows[i]["latitude"].ToString(),
                                longitude = dt1.Rows[i]["longitude"].ToString()
                            });
                            count++;
                        }
                    }
                }
                // From here count is the index of the current routelist1 entry. It becomes the
                // hyperlink's CommandParameter and equals the marker index that Btn_Play_Click and
                // hl_Click use for the same entry.
                count = 0;
                latitude1 = "";
                longitude1 = "";
                // a is the kept-entry count; index a - 1 gets the stop flag.
                int a = routelist1.Count;
                int j = 0;

                // Icon per entry: index 0 gets the start flag, index a - 1 the stop flag, each
                // fifth entry a green or red icon by speed, and the rest the small marker. j
                // counts from 1 and resets at 5, so with 12 entries indices 4 and 9 get green or
                // red and 0 and 11 the flags. Btn_Play_Click gives the same indices the same
                // icons.
                foreach (routelist rt in routelist1)
                {
                    j = j + 1;
                    if (count == 0)
                    {
                        // A missing image file is not checked here; the row is still built with
                        // this image source.
                        bmi = new BitmapImage(new Uri(@"" + strWorkPath4 + @"/images/startflag.png"));
                        System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();
                        img1.Source = bmi;
                        img1.Width = 20;
                        img1.Height = 20;
                        var inlineImage = new InlineUIContainer(img1);
                        TableRow targetRow = new TableRow();
                        trg.Rows.Add(targetRow);
                        Paragraph para1 = new Paragraph(inlineImage);
                        TextBlock head1 = new TextBlock();
                        // Row text is the stored speed and device time, such as "42 kmph at "
                        // followed by deviceTime, both kept as read from the database.
                        Hyperlink hl = new Hyperlink(new Run("" + rt.speedKPH + " kmph at " + rt.deviceTime + ""));
                        // CommandParameter carries the entry index that hl_Click reads to pick
                        // marker[row].
                        hl.CommandParameter = count;
                        hl.Click += new RoutedEventHandler(hl_Click);
                        head1.Inlines.Add(hl);
                        para1.Inlines.Add(head1);
                        var end0 = new TableCell(para1);
                        // A single cell spans the table's three columns and takes the
                        // ProductNameStyle resource of this control.
                        end0.ColumnSpan = 3;
                        end0.Style = (Style)this.Resources["ProductNameStyle"];
                        targetRow.Cells.Add(end0);
                    }
                    else if (count == a - 1)
                    {
                        bmi = new BitmapImage(new Uri(@"" + strWorkPath4 + @"/images/stopflag.png"));
                        System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();
                        img1.Source = bmi;
                        img1.Width = 20;
                        img1.Height = 20;
                        var inlineImage = new InlineUIContainer(img1);
                        TableRow targetRow = new TableRow();
                        trg.Rows.Add(targetRow);
                        Paragraph para1 = new Paragraph(inlineImage);
                        TextBlock head1 = new TextBlock();
                        Hyperlink hl = new Hyperlink(new Run("" + rt.speedKPH + " kmph at " + rt.deviceTime + ""));
                        hl.CommandParameter = count;
                        hl.Click += new RoutedEventHandler(hl_Click);
                        head1.Inlines.Add(hl);
                        para1.Inlines.Add(head1);
                        var end0 = new TableCell(para1);
                        end0.ColumnSpan = 3;
                        end0.Style = (Style)this.Resources["ProductNameStyle"];
                        targetRow.Cells.Add(end0);
                    }

                    else if (j == 5)
                    {

                        // Resetting here makes the next fifth entry come five iterations later, at
                        // indices 4, 9, 14 and so on.
                        j = 0;
                        if (Convert.ToDouble(rt.speedKPH) != 0)
                        {
                            bmi = new BitmapImage(new Uri(@"" + strWorkPath4 + @"/images/greenstart.png"));
                            System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();
                            img1.Source = bmi;
                            img1.Width = 20;
                            img1.Height = 20;
                            var inlineImage = new InlineUIContainer(img1);

                            TableRow targetRow = new TableRow();
                            trg.Rows.Add(targetRow);
                            Paragraph para1 = new Paragraph(inlineImage);
                            TextBlock head1 = new TextBlock();
                            Hyperlink hl = new Hyperlink(new Run("" + rt.speedKPH + " kmph at " + rt.deviceTime + ""));
                            hl.CommandParameter = count;
                            hl.Click += new RoutedEventHandler(hl_Click);
                            head1.Inlines.Add(hl);
                            para1.Inlines.Add(head1);
                            var end0 = new TableCell(para1);
                            end0.ColumnSpan = 3;
                            end0.Style = (Style)this.Resources["ProductNameStyle"];
                            targetRow.Cells.Add(end0);
                        }
                        else if (Convert.ToDouble(rt.speedKPH) == 0)
                        {
                            bmi = new BitmapImage(new Uri(@"" + strWorkPath4 + @"/images/redstop.png"));
                            System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();
                            img1.Source = bmi;
                            img1.Width = 20;
                            img1.Height = 20;
                            var inlineImage = new InlineUIContainer(img1);

                            TableRow targetRow = new TableRow();
                            trg.Rows.Add(targetRow);
                            Paragraph para1 = new Paragraph(inlineImage);
                            TextBlock head1 = new TextBlock();
                            
                            Hyperlink hl = new Hyperlink(new Run("" + rt.speedKPH + " kmph at " + rt.deviceTime + ""));
                            hl.CommandParameter = count;
                            hl.Click += new RoutedEventHandler(hl_Click);
                            head1.Inlines.Add(hl);
                            para1.Inlines.Add(head1);
                            var end0 = new TableCell(para1);
                            end0.ColumnSpan = 3;
                            end0.Style = (Style)this.Resources["ProductNameStyle"];
                            targetRow.Cells.Add(end0);
                        }
                    }
                    else
                    {
                        // Entries between the fifths get the small marker and are still clickable
                        // rows.
                        bmi = new BitmapImage(new Uri(@"" + strWorkPath4 + @"/images/smallmarker1.9.png"));
                        System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();
                        img1.Source = bmi;
                        img1.Width = 20;
                        img1.Height = 20;
                        var inlineImage = new InlineUIContainer(img1);
                        TableRow targetRow = new TableRow();
                        trg.Rows.Add(targetRow);
                        Paragraph para1 = new Paragraph(inlineImage);
                        TextBlock head1 = new TextBlock();
                        Hyperlink hl = new Hyperlink(new Run("" + rt.speedKPH + " kmph at " + rt.deviceTime + ""));
                        hl.CommandParameter = count;
                        hl.Click += new RoutedEventHandler(hl_Click);
                        head1.Inlines.Add(hl);
                        para1.Inlines.Add(head1);
                        var end0 = new TableCell(para1);
                        end0.ColumnSpan = 3;
                        end0.Style = (Style)this.Resources["ProductNameStyle"];
                        targetRow.Cells.Add(end0);
                    }
                    // Incremented for every entry, whichever icon it got, so it always equals the
                    // entry's position in routelist1.
                    count++;
                }
                
                
            }

            else
            {
                MessageBox.Show("data is not valid");
            }
        }

        /// <summary>
        /// Changing the device discards the previous route, listing and overlays and restores the
        /// default street view with markers off, so nothing of another device stays on the map or
        /// in the table.
        /// </summary>
        private void cmbDeviceList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            routelist1.Clear();
            gMapControl1.Overlays.Clear();
            trg.Rows.Clear();
            gMapControl1.Position = new GMap.NET.PointLatLng(30.722956, 76.769420);
            gMapControl1.Manager.Mode = GMap.NET.AccessMode.ServerAndCache;
            gMapControl1.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;
            gMapControl1.MinZoom = 7;
            gMapControl1.MaxZoom = 15;
            gMapControl1.Zoom = 10;
            gMapControl1.DragButton = System.Windows.Forms.MouseButtons.Left;
            GMap.NET.WindowsForms.GMapOverlay markers = new GMap.NET.WindowsForms.GMapOverlay(gMapControl1, "overlay"); // create layer
            gMapControl1.MarkersEnabled = false;

            gMapControl1.Overlays.Add(markers); // add layer
        }

        /// <summary>
        /// Toggles a marker between a permanent tooltip and one shown on hover; Btn_Play_Click and
        /// hl_Click attach it to gMapControl1.OnMarkerClick.
        /// </summary>
        public void gMapControl1_OnMarkerClick(GMapMarker item, System.Windows.Forms.MouseEventArgs e)
        {
            // Any mode other than Always, including OnMouseOver, switches to Always.
            if (item.ToolTipMode == MarkerTooltipMode.Always)
            {
                item.ToolTipMode = MarkerTooltipMode.OnMouseOver ;
            }
            else
            {
                item.ToolTipMode = MarkerTooltipMode.Always;
            }
        }
        /// <summary>
        /// Markers of the last draw, indexed like routelist1. Btn_Play_Click and hl_Click overwrite
        /// slots 0 to Count - 1 and hl_Click then reads marker[row]; slots past the current list
        /// keep older markers, and an index of 10000 or more throws.
        /// </summary>
        GMapMarkerImage[] marker = new GMapMarkerImage[10000];
        /// <summary>
        /// Draws the listed route: clears all overlays, switches to the street map with zoom 3 to
        /// 21, builds one image marker per routelist1 entry and one red route line through all
        /// entries in list order, then fits the view to them. No tooltip text is set in this
        /// method.
        /// </summary>
        private void Btn_Play_Click(object sender, RoutedEventArgs e)
        {
            // Clearing first makes a repeated play replace the drawing instead of stacking
            // overlays.
            gMapControl1.Overlays.Clear();
            // create an instance of the PerformanceCounter class
            System.Diagnostics.PerformanceCounter mc = new System.Diagnostics.PerformanceCounter();

            // set the properties of the PerfmonCounter object


            mc.CategoryName = "Processor";
            mc.CounterName = "% Processor Time";
            mc.InstanceName = "_Total";
            int j = 0;
            int p = 0;
            BitmapImage bmi;
            string startlocation = "";
            string endlocation = "";
            System.Drawing.Bitmap bit;
            string directoryName = "";
            directoryName = System.IO.Directory.GetCurrentDirectory();

            string strWorkPath = System.IO.Path.GetDirectoryName(directoryName);
            string strWorkPath4 = System.IO.Path.GetDirectoryName(strWorkPath);
            System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();

            gMapControl1.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;
            gMapControl1.MinZoom = 3;
            gMapControl1.MaxZoom = 21;
            gMapControl1.Zoom = 12;
            gMapControl1.Manager.Mode = GMap.NET.AccessMode.ServerAndCache;
            // Removing before adding keeps exactly one subscription however often play runs;
            // removing a handler that is not attached does nothing.
            this.gMapControl1.OnMarkerClick -= new MarkerClick(gMapControl1_OnMarkerClick);
            this.gMapControl1.OnMarkerClick += new MarkerClick(gMapControl1_OnMarkerClick);

            System.Drawing.Graphics draws;

            // The id "overlay" is what ZoomAndCenterMarkers looks up after the loop.
            GMap.NET.WindowsForms.GMapOverlay markers = new GMap.NET.WindowsForms.GMapOverlay(gMapControl1, "overlay");
            List<PointLatLng> points = new List<PointLatLng>(); // point list for route between start and end positions
            p = 0;
            // p counts from 1 and j from 0 for each entry, so p reaches 5 at j = 4, 9, 14 and so
            // on, matching the green or red rows of the listing.
            foreach (routelist rt in routelist1)
            {
                p++;
                if (j == 0)
                {
                    PointLatLng point = new PointLatLng(Convert.ToDouble(rt.latitude), Convert.ToDouble(rt.longitude)); // create new point
                    points.Add(point); // use points defined at start of code to add points for route
                    bit = new System.Drawing.Bitmap(@"" + strWorkPath4 + @"/images/startflag.png");
                    marker[j] = new GMapMarkerImage(point, bit); // create new marker for point
                    markers.Markers.Add(marker[j]); // add marker to overlay
                    marker[j].ToolTipMode = MarkerTooltipMode.Always; // tooltip always visible
                    // Markers and routes are enabled on the first entry and set again after the
                    // loop.
                    this.gMapControl1.MarkersEnabled = true; // default for Gmap component
                    this.gMapControl1.RoutesEnabled = true; // default for Gmap component
                    startlocation = rt.latitude;
                    endlocation = rt.longitude;
                }
                else if (j == Convert.ToInt32(routelist1.Count) - 1)
                {
                    PointLatLng point = new PointLatLng(Convert.ToDouble(rt.latitude), Convert.ToDouble(rt.longitude)); // create new point
                    points.Add(point); // use points defined at start of code to add points for route
                    bit = new System.Drawing.Bitmap(@"" + strWorkPath4 + @"/images/stopflag.png");
                    marker[j] = new GMapMarkerImage(point, bit); // create new marker for point
                    bmi = new BitmapImage(new Uri(@"" + strWorkPath4 + @"/images/stopflag.png"));

                    markers.Markers.Add(marker[j]); // add marker to overlay
                    startlocation = rt.latitude;
                    endlocation = rt.longitude;
                    marker[j].ToolTipMode = MarkerTooltipMode.Always; // tooltip always visible

                }
                else if (j < Convert.ToInt32(routelist1.Count) - 1)
                {
                    if (p == 5)
                    {
                        p = 0;
                        PointLatLng point = new PointLatLng(Convert.ToDouble(rt.latitude), Convert.ToDouble(rt.longitude)); // create new point
                        points.Add(point); // use points defined at start of code to add points for route
                        if (Convert.ToDouble(rt.speedKPH) == 0)
                        {
                            bit = new System.Drawing.Bitmap(@"" + strWorkPath4 + @"/images/redstop.png");
                        }
                        else
                        {
                            bit = new System.Drawing.Bitmap(@"" + strWorkPath4 + @"/images/greenstart.png");
                        }
                        marker[j] = new GMapMarkerImage(point, bit); // create new marker for point
                        markers.Markers.Add(marker[j]); // add marker to overlay
                        marker[j].ToolTipMode = MarkerTooltipMode.Always; // tooltip always visible
                        startlocation = rt.latitude;
                        endlocation = rt.longitude;
                        marker[j].ToolTipMode = MarkerTooltipMode.Always; // tooltip always visible
                    }
                    else
                    {
                        PointLatLng point = new PointLatLng(Convert.ToDouble(rt.latitude), Convert.ToDouble(rt.longitude)); // create new point
                        points.Add(point); // use points defined at start of code to add points for route
                        bit = new System.Drawing.Bitmap(@"" + strWorkPath4 + @"/images/smallmarker1.9.png");
                        marker[j] = new GMapMarkerImage(point, bit); // create new marker for point
                        markers.Markers.Add(marker[j]); // add marker to overlay
                        marker[j].ToolTipMode = MarkerTooltipMode.Always; // tooltip always visible
                        startlocation = rt.latitude;
                        endlocation = rt.longitude;
                        marker[j].ToolTipMode = MarkerTooltipMode.Always; // tooltip always visible
                    }

                }

                j++;
            }
            // The route id is "Route1" followed by the entry count, so 12 entries give "Route112"
            // and an empty list gives "Route10".
            GMap.NET.WindowsForms.GMapRoute line = new GMap.NET.WindowsForms.GMapRoute(points, "Route1" + j); // define new route path with all points in the points list
            markers.Routes.Add(line); // add route to overlay
            line.Stroke.Width = 6; // width of the route line
            line.Stroke.Color = System.Drawing.Color.Red; // change colour of route.

            this.gMapControl1.Overlays.Add(markers); // add markers to overlay
            this.gMapControl1.MarkersEnabled = true;
            this.gMapControl1.RoutesEnabled = true;// overlay is enabled
            // Fits zoom and centre to the markers of the overlay whose id is "overlay".
            this.gMapControl1.ZoomAndCenterMarkers("overlay");
            this.gMapControl1.Refresh();
            // Convert.ToInt32 rounds the reading, so 50.4 percent gives 50 and no pause while 50.6
            // gives 51 and a one-second sleep on the calling thread before the handler returns.
            float fCPU = mc.NextValue();
            if (Convert.ToInt32(fCPU) > 50)
            {
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// Handles a click on a listed row. It redraws every entry with the same icons, point order
        /// and route line as Btn_Play_Click, but gives each marker a tooltip with name, time,
        /// speed, coordinates and looked-up address, then toggles the tooltip mode of the marker at
        /// the row's index.
        /// </summary>
        void hl_Click(object sender, RoutedEventArgs e) 
        {
            
            // create an instance of the PerformanceCounter class
            System.Diagnostics.PerformanceCounter mc = new System.Diagnostics.PerformanceCounter();

            // set the properties of the PerfmonCounter object


            mc.CategoryName = "Processor";
            mc.CounterName = "% Processor Time";
            mc.InstanceName = "_Total";
            int j = 0;
            int p = 0;
            BitmapImage bmi;
            string startlocation = "";
            string endlocation = "";
            System.Drawing.Bitmap bit;
            string directoryName = "";
            directoryName = System.IO.Directory.GetCurrentDirectory();

            string strWorkPath = System.IO.Path.GetDirectoryName(directoryName);
            string strWorkPath4 = System.IO.Path.GetDirectoryName(strWorkPath);
            System.Windows.Controls.Image img1 = new System.Windows.Controls.Image();

            gMapControl1.MapProvider = GMap.NET.MapProviders.GMapProviders.GoogleMap;
            gMapControl1.MinZoom = 3;
            gMapControl1.MaxZoom = 21;
            gMapControl1.Zoom = 12;
            gMapControl1.Manager.Mode = GMap.NET.AccessMode.ServerAndCache;
            // Same single-subscription pattern as in Btn_Play_Click, so marker clicks toggle
            // tooltips after either handler runs.
            this.gMapControl1.OnMarkerClick -= new MarkerClick(gMapControl1_OnMarkerClick);
            this.gMapControl1.OnMarkerClick += new MarkerClick(gMapControl1_OnMarkerClick);

            System.Drawing.Graphics draws;

            GMap.NET.WindowsForms.GMapOverlay markers = new GMap.NET.WindowsForms.GMapOverlay(gMapControl1, "overlay");
            List<PointLatLng> points = new List<PointLatLng>(); // point list for route between start and end positions
            p = 0;
           

            String url;

            XDocument xd;
            // One geocoding request per entry, made synchronously before that entry's marker is
            // built; a failed download throws out of the handler before the overlay is added.
            foreach (routelist rt in routelist1)
            {
                p++;
                // The coordinates go into the query as stored text, and the reply is requested as
                // XML.
                string geocodingRequest = @"http://maps.googleapis.com/maps/api/geocode/xml?latlng=" + rt.latitude.ToString() + "," + rt.longitude.ToString() + "&sensor=false";
                
                url = geocodingRequest;
                

                String result;
                using (var client = new WebClient())
                {
                    result = client.DownloadString(url);
                }

                // XDocument.Parse throws if the reply is not well-formed XML.
                xd = XDocument.Parse(result);


                // Takes the first formatted_address element anywhere in the reply and stops;
                // FirstNode is its first child, so count becomes "Address=" followed by that
                // child's text. If no such element exists, count keeps its previous value.
                foreach (var element in xd.Descendants("formatted_address"))
                {
                    count = "Address=" + element.FirstNode;
                    break;
                }
                if (j == 0)
                {
                    PointLatLng point = new PointLatLng(Convert.ToDouble(rt.latitude), Convert.ToDouble(rt.longitude)); // create new point
                    points.Add(point); // use points defined at start of code to add points for route
                    bit = new System.Drawing.Bitmap(@"" + strWorkPath4 + @"/images/startflag.png");
                    marker[j] = new GMapMarkerImage(point, bit); // create new marker for point
                    // Tooltip lines, separated by CRLF: Name, Date/Time, Speed, Location as
                    // latitude/longitude, then the address line held in count.
                    marker[j].ToolTipText = "Name:" + rt.assetName + "\r\nDate/Time:" + rt.deviceTime + "\r\nSpeed:" + rt.speedKPH + "\r\nLocation:" + rt.latitude + "/" + rt.longitude + "\r\n" + count + "";
                    markers.Markers.Add(marker[j]); // add marker to overlay
                    marker[j].ToolTipMode = MarkerTooltipMode.Always; // tooltip always visible
                    this.gMapControl1.MarkersEnabled = true; // default for Gmap component
                    this.gMapControl1.RoutesEnabled = true; // default for Gmap component
                    startlocation = rt.latitude;
                    endlocation = rt.longitude;
                }
                else if (j == Convert.ToInt32(routelist1.Count) - 1)
                {
                    PointLatLng point = new PointLatLng(Convert.ToDouble(rt.latitude), Convert.ToDouble(rt.longitude)); // create new point
                    points.Add(point); // use points defined at start of code to add points for route
                    bit = new System.Drawing.Bitmap(@"" + strWorkPath4 + @"/images/stopflag.png");
                    marker[j] = new GMapMarkerImage(point, bit); // create new marker for point
                    bmi = new BitmapImage(new Uri(@"" + strWorkPath4 + @"/images/stopflag.png"));

                    marker[j].ToolTipText = "Name:" + rt.assetName + "\r\nDate/Time:" + rt.deviceTime + "\r\nSpeed:" + rt.speedKPH + "\r\nLocation:" + rt.latitude + "/" + rt.longitude + "\r\n" + count + "";

                    markers.Markers.Add(marker[j]); // add marker to overlay
                    startlocation = rt.latitude;
                    endlocation = rt.longitude;
                    marker[j].ToolTipMode = MarkerTooltipMode.Always; // tooltip always visible

                }
                else if (j < Convert.ToInt32(routelist1.Count) - 1)
                {
                    // Same every-fifth rule as in Btn_Play_Click, so the icons match the listed
                    // rows.
                    if (p == 5)
                    {
                        p = 0;
                        PointLatLng point = new PointLatLng(Convert.ToDouble(rt.latitude), Convert.ToDouble(rt.longitude)); // create new point
                        points.Add(point); // use points defined at start of code to add points for route
                        if (Convert.ToDouble(rt.speedKPH) == 0)
                        {
                            bit = new System.Drawing.Bitmap(@"" + strWorkPath4 + @"/images/redstop.png");
                        }
                        else
                        {
                            bit = new System.Drawing.Bitmap(@"" + strWorkPath4 + @"/images/greenstart.png");
                        }
                        marker[j] = new GMapMarkerImage(point, bit); // create new marker for point
                        marker[j].ToolTipText = "Name:" + rt.assetName + "\r\nDate/Time:" + rt.deviceTime + "\r\nSpeed:" + rt.speedKPH + "\r\nLocation:" + rt.latitude + "/" + rt.longitude + "\r\n" + count + "";
                        markers.Markers.Add(marker[j]); // add marker to overlay
                        marker[j].ToolTipMode = MarkerTooltipMode.Always; // tooltip always visible
                        startlocation = rt.latitude;
                        endlocation = rt.longitude;
                        marker[j].ToolTipMode = MarkerTooltipMode.Always; // tooltip always visible
                    }
                    else
                    {
                        PointLatLng point = new PointLatLng(Convert.ToDouble(rt.latitude), Convert.ToDouble(rt.longitude)); // create new point
                        points.Add(point); // use points defined at start of code to add points for route
                        bit = new System.Drawing.Bitmap(@"" + strWorkPath4 + @"/images/smallmarker1.9.png");
                        marker[j] = new GMapMarkerImage(point, bit); // create new marker for point
                        marker[j].ToolTipText = "Name:" + rt.assetName + "\r\nDate/Time:" + rt.deviceTime + "\r\nSpeed:" + rt.speedKPH + "\r\nLocation:" + rt.latitude + "/" + rt.longitude + "\r\n" + count + "";
                        markers.Markers.Add(marker[j]); // add marker to overlay
                        marker[j].ToolTipMode = MarkerTooltipMode.Always; // tooltip always visible
                        startlocation = rt.latitude;
                        endlocation = rt.longitude;
                        marker[j].ToolTipMode = MarkerTooltipMode.Always; // tooltip always visible
                    }

                }

                j++;
            }
            // As in Btn_Play_Click, the id is "Route1" followed by the entry count.
            GMap.NET.WindowsForms.GMapRoute line = new GMap.NET.WindowsForms.GMapRoute(points, "Route1" + j); // define new route path with all points in the points list
            markers.Routes.Add(line); // add route to overlay
            line.Stroke.Width = 6; // width of the route line
            line.Stroke.Color = System.Drawing.Color.Red; // change colour of route.

            this.gMapControl1.Overlays.Add(markers); // add markers to overlay
            this.gMapControl1.MarkersEnabled = true;
            this.gMapControl1.RoutesEnabled = true;// overlay is enabled
            this.gMapControl1.ZoomAndCenterMarkers("overlay");
            this.gMapControl1.Refresh();
            float fCPU = mc.NextValue();
            if (Convert.ToInt32(fCPU) > 50)
            {
                System.Threading.Thread.Sleep(1000);
            }

            // sender is the Hyperlink built in btnSubmit_Click, whose CommandParameter holds the
            // entry index; any other sender type makes this cast throw.
            Hyperlink hl = (Hyperlink)sender;
            int row = Convert.ToInt32(hl.CommandParameter);
            // The loop above has just set every drawn marker to Always, so this toggle leaves the
            // clicked entry's marker on OnMouseOver while all the others stay permanent.
            if (marker[row].ToolTipMode == MarkerTooltipMode.Always)
            {
                marker[row].ToolTipMode=MarkerTooltipMode.OnMouseOver;
            }
            else
            {
                marker[row].ToolTipMode=MarkerTooltipMode.Always;
            }
        }


        private void Btn_pause_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Truncates the zoom and adds one: 10.4 becomes 11 and 10 becomes 11.
        /// </summary>
        private void btn_Zoom_Click(object sender, RoutedEventArgs e)
        {
            this.gMapControl1.Zoom = (int)(gMapControl1.Zoom) + 1;
        }

        private void btn_Zoomout_Click(object sender, RoutedEventArgs e)
        {
            // Rounds a fractional zoom up before subtracting one: 10.4 gives (int)11.39 = 11, then
            // 10, and 10 gives (int)10.99 = 10, then 9. A fraction of .01 or less is truncated
            // instead, so 10.005 gives 9.
            this.gMapControl1.Zoom = (int)(gMapControl1.Zoom + 0.99) - 1;
        }
    }
    }
