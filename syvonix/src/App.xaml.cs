using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Diagnostics;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using System.IO;
using System.Windows.Shell;

namespace syvonix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private MySqlConnection tmpConn;
        private MySqlConnection tmpConn1;
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            module1Panel.module1 mod1 = new module1Panel.module1();
            // show login module
            try
            {
                //check monitor in startup

                RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"C:\Program Files\fenriTra\fenriTra.exe");
                // When the key is null, the Run value "MyStartUp" is written, so the monitor
                // starts at logon.
                if (key == null)
                {

                    Microsoft.Win32.Registry.SetValue(@"HKEY_CURRENT_USER\SOFTWARE\Microsoft\Windows\CurrentVersion\Run",
"MyStartUp", @"C:\Program Files\fenriTra\fenriTra.exe");

                }

                tmpConn = new MySqlConnection("server=localhost;database=syvonix4;uid=root;pwd=YOUR_DB_PASSWORD;");

                string create = string.Format(@"CREATE DATABASE  IF NOT EXISTS  `syvonix4`;");
                using (MySqlConnection createConn = tmpConn)
                {
                    tmpConn.Open();
                    using (MySqlCommand createCmd = new MySqlCommand(create, tmpConn))
                    {
                        int re = createCmd.ExecuteNonQuery();
                        // The login window opens only when the create command returns zero or
                        // more; otherwise the information window is shown.
                        if (re >= 0)
                        {
                            login frm = new login();
                            frm.ShowDialog();
                        }
                        else
                        {
                            information frm = new information();
                            frm.ShowDialog();
                            tmpConn.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while opening the connection or creating the database lands here.
                // The setup script runs only when no installed program's name contains "MySQL".
                if (checkInstalled("MySQL"))
                {
                    information frm = new information();
                    frm.ShowDialog();
                    tmpConn.Close();
                }
                else
                {

                    string curr = "";
                    curr = Directory.GetCurrentDirectory();
                    // Two levels up from the working directory, so C:\App\bin\Debug gives C:\App
                    // and the script path becomes C:\App/images/SetupXS.bat.
                    string parentFolder = Path.GetDirectoryName(curr);
                    string appFolder = Path.GetDirectoryName(parentFolder);




                    string fileBat = appFolder + @"/images/SetupXS.bat";
                    ProcessStartInfo proc = new ProcessStartInfo(fileBat);
                    proc.RedirectStandardOutput = true;
                    proc.WindowStyle = ProcessWindowStyle.Hidden;
                    // Shell execute must be off for standard output to be redirected.
                    proc.UseShellExecute = false;
                    Process p = Process.Start(proc);
                    StreamReader readerb = p.StandardOutput;

                    // Waits at most 2000 ms; output is read only if the script has finished by
                    // then, and the information window is shown either way.
                    p.WaitForExit(2000);

                    if (p.HasExited)
                    {


                        string output = readerb.ReadToEnd();


                    }
                    information frm = new information();
                    frm.ShowDialog();
                    tmpConn.Close();
                }
            }
        }

        /// <summary>
        /// True on the first uninstall entry whose DisplayName contains c_name, a case-sensitive
        /// substring match. Both the 64-bit and 32-bit uninstall lists are searched.
        /// </summary>
        public static bool checkInstalled(string c_name)
        {
            string displayName;
            RegistryKey key;

            // search in: LOCAL_MACHINE
            string keyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            key = Registry.LocalMachine.OpenSubKey(keyName);
            if (key != null)
            {

                foreach (RegistryKey subkey in key.GetSubKeyNames().Select(name => key.OpenSubKey(name)))
                {
                    displayName = subkey.GetValue("DisplayName") as string;
                    if (displayName != null && displayName.Contains(c_name))
                    {
                        return true;
                    }
                }
                key.Close();

            }

            // search in: LOCAL_MACHINE_32
            keyName = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";
            key = Registry.LocalMachine.OpenSubKey(keyName);
            if (key != null)
            {

                foreach (RegistryKey subkey in key.GetSubKeyNames().Select(name => key.OpenSubKey(name)))
                {
                    displayName = subkey.GetValue("DisplayName") as string;
                    if (displayName != null && displayName.Contains(c_name))
                    {
                        return true;
                    }
                }
                key.Close();
            }


            return false;
        }
    }
}
