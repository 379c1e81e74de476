/*
 * Main window that shows the signed-in user's name and last login time and swaps views into grid1
 * from menu clicks. Each menu handler builds a new instance of its view, clears grid1 and adds
 * that view, so grid1 holds one view at a time and a reopened view starts fresh with its own
 * constructor work. Logout ends the processes named pelviNix, closes this window and opens the
 * login window modally.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Data.OleDb;
using module1Panel;
using getDataPanel;

namespace syvonix
{
    /// <summary>
    /// Interaction logic for mainMaster.xaml
    /// </summary>
    public partial class mainMaster : Window
    {
        getData gdata = new getData();
        /// <summary>
        /// Used only in the constructor, to read the current login user.
        /// </summary>
        module1 module = new module1();
        DataTable dt;
        DataTable dt1;

        public mainMaster()
        {
            InitializeComponent();
            // The query must return at least one row, since row 0 is read without a check for the
            // name and the last login date.
            dt1 = module.loginUser1();
            lbluser.Content = dt1.Rows[0]["userName"].ToString();
            lblLogin.Content = dt1.Rows[0]["lastlogindate"].ToString();
            syvoNix.welcome wt = new syvoNix.welcome();
            // Clearing before adding keeps grid1 at exactly one child; every menu handler below
            // repeats this step.
            grid1.Children.Clear();
            grid1.Children.Add(wt);
        }

        private void dashboard_Click(object sender, RoutedEventArgs e)
        {
            syvoNix.dashBoard db = new syvoNix.dashBoard();
            grid1.Children.Clear();
            grid1.Children.Add(db);
        }

        private void live_tracking_Click(object sender, RoutedEventArgs e)
        {
            liveTracking lt = new liveTracking();
            grid1.Children.Clear();
            grid1.Children.Add(lt);
        }

        private void route_playback_Click(object sender, RoutedEventArgs e)
        {
            routePlayback rp = new routePlayback();
            grid1.Children.Clear();
            grid1.Children.Add(rp);           
        }

        private void asset_Click(object sender, RoutedEventArgs e)
        {
            assets a = new assets();
            grid1.Children.Clear();
            grid1.Children.Add(a);
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            Report_current_statuses rs = new Report_current_statuses();
            grid1.Children.Clear();
            grid1.Children.Add(rs);
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            Report_stoppage rs = new Report_stoppage();
            grid1.Children.Clear();
            grid1.Children.Add(rs);
        }

        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            Report_Daily d = new Report_Daily();
            grid1.Children.Clear();
            grid1.Children.Add(d);
        }

        private void MenuItem_Click_5(object sender, RoutedEventArgs e)
        {
            syvoNix.Report_Trip t = new syvoNix.Report_Trip();
            grid1.Children.Clear();
            grid1.Children.Add(t);
        }

        private void MenuItem_Click_6(object sender, RoutedEventArgs e)
        {
            syvoNix.Report_Monthly m = new syvoNix.Report_Monthly();
            grid1.Children.Clear();
            grid1.Children.Add(m);
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            Battery_Report b = new Battery_Report();
            grid1.Children.Clear();
            grid1.Children.Add(b);
        }

        /// <summary>
        /// Constructing AC_Report runs its device list query straight away, before the view is
        /// shown.
        /// </summary>
        private void MenuItem_Click_7(object sender, RoutedEventArgs e)
        {
            AC_Report b = new AC_Report();
            grid1.Children.Clear();
            grid1.Children.Add(b);
        }

        private void MenuItem_Click_8(object sender, RoutedEventArgs e)
        {
            syvoNix.Ignition_Report b = new syvoNix.Ignition_Report();
            grid1.Children.Clear();
            grid1.Children.Add(b);
        }

        

        private void logout_Click(object sender, RoutedEventArgs e)
        {
            // Matches every running process with that exact name; with none running, the array is
            // empty and the loop does nothing.
            System.Diagnostics.Process[] myProcs = System.Diagnostics.Process.GetProcessesByName("pelviNix");

            foreach (System.Diagnostics.Process myProc in myProcs)
            {
                myProc.Kill();
            }

            // The window is closed before the login dialog is shown, and ShowDialog then blocks
            // this handler until the login window closes.
            this.Close();
            login lg = new login();
            lg.ShowDialog();
        }
    }
}
