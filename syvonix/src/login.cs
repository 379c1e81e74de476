/*
 * Gates startup and login for the desktop program. Each attempt first asks module1 whether any
 * active profile exists; with none it opens superLogin instead. Otherwise it matches the typed
 * user name and password against stored profiles and copies the matched row into globalClass. It
 * then records the login time and opens mainMaster as a modal window. The modal windows block
 * until closed, so the hidden login window lives for the whole session.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using MySql.Data.MySqlClient;
using System.Data;
using System.ComponentModel;

namespace syvonix
{
    /// <summary>
    /// Interaction logic for login.xaml
    /// </summary>
    public partial class login : Window
    {
        /// <summary>
        /// dt holds the credential match and dt1 the list of active profiles; both are replaced on
        /// each check.
        /// </summary>
        private DataTable dt;
        private DataTable dt1;
        private DataTable dt2;
        BackgroundWorker bw = new BackgroundWorker();
        private getDataPanel.getData gdata = new getDataPanel.getData();
        private module1Panel.module1 module = new module1Panel.module1();
        int parentID = 0;

        private int returnIntVal = 0;

        public login()
        {
            InitializeComponent();
            // Puts the caret in the user name box so typing starts there when the window opens.
            txtUserName.Focus();
           
        }

        /// <summary>
        /// Runs the same empty-profile check as the button, so with no active profile the user goes
        /// straight to superLogin.
        /// </summary>
        public void bind_login()
        {

            dt1 = module.loginUser1();
            if (dt1.Rows.Count > 0)
            {
            }
            else
            {
                this.Hide();
                superLogin superLoginWindow = new superLogin();

                superLoginWindow.ShowDialog();
            }
        }


        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {



            // Any active profile at all sends the click down the normal path; zero rows skips the
            // password check and opens superLogin.
            dt1 = module.loginUser1();
            if (dt1.Rows.Count > 0)
            {
                try
                {
                    dt = module.loginUser(txtUserName.Text, txtPassword.Password);

                    if (dt.Rows.Count > 0)
                    {
                        // A DBNull apiKey converts to an empty string here, so a profile without a
                        // key is handled like wrong details.
                        if (dt.Rows[0]["apiKey"].ToString() != "" && (dt.Rows[0]["apiKey"].ToString() != null))
                        {
                            globalClass.apiKey = dt.Rows[0]["apiKey"].ToString();
                            globalClass.userName = dt.Rows[0]["userName"].ToString();
                            globalClass.password1 = dt.Rows[0]["password"].ToString();
                            globalClass.hostName = dt.Rows[0]["host_Name"].ToString();
                            // Convert.ToInt32 throws on a non-numeric profileID, and the catch
                            // below passes that out of the handler.
                            globalClass.userID = Convert.ToInt32(dt.Rows[0]["profileID"].ToString());

                            bool check2 = module.updateLogindetail(DateTime.Now, txtUserName.Text, txtPassword.Password);

                            if (check2)
                            {

                            }




                            // pelviNix starts once per login, when the details are right; without it
                            // the program still opens, and the stored data is shown unsynced.
                            if (System.IO.File.Exists("C:\\Program Files\\pelviNix\\pelviNix.exe"))
                                System.Diagnostics.Process.Start("C:\\Program Files\\pelviNix\\pelviNix.exe");
                            this.Hide();
                            mainMaster mainmenu = new mainMaster();
                            // ShowDialog returns only when mainMaster closes; until then this
                            // window stays hidden.
                            mainmenu.ShowDialog();
                        }
                        else
                        {
                            this.Hide();
                            System.Windows.MessageBox.Show("wrong user detail");
                            login log = new login();
                            // Each failed try hides this window and opens a fresh login window
                            // modally on top of it.
                            log.ShowDialog();
                        }

                    }
                    else
                    {

                        this.Hide();
                        System.Windows.MessageBox.Show("wrong user detail");
                        login log = new login();
                        log.ShowDialog();

                    }

                }
                catch (Exception err)
                {
                    throw err;
                }
            }
            else
            {
                this.Hide();
                superLogin superLoginWindow = new superLogin();

                superLoginWindow.ShowDialog();
            }

        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            this.Hide();


        }

        private void newregistration_Click(object sender, RoutedEventArgs e)
        {

        }

    }
}
