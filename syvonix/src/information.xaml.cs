/*
 * A setup window that takes a local MySQL user name and password, creates the syvonix4 database
 * and rebuilds its tables from the script in schema_data. After that it hides itself and opens
 * superLogin as a modal dialog. The typed password is also kept in globalClass.mySqlpassword for
 * later use. Connection errors keep the window open so the user can try again.
 */
using Microsoft.Win32;
using module1Panel;
using MySql.Data.MySqlClient;
using System.Data;
using System.Windows;
using System.Windows.Controls;

namespace syvonix
{
    /// <summary>
    /// Interaction logic for information.xaml
    /// </summary>
    public partial class information : Window
    {
        
        public information()
        {
            InitializeComponent();
        }

        private DataTable dt;
        private DataTable dt1;
        private int returnIntVal;
        private int parentID = 0;

        /// <summary>
        /// Runs setup only when both fields are filled in. Any other input just shows a message.
        /// </summary>
        private void btn_Next_Click(object sender, RoutedEventArgs e)
        {
            if ( txtuserName.Text != "" && txtPassword.Password != "")
            {
                // This is stored before the connection is tried, so the global holds the typed
                // password even if the login then fails.
                globalClass.mySqlpassword = txtPassword.Password;

                module1 module = new module1();
                string script = schema_data();

                // No database is named because syvonix4 may not exist yet; the script's USE
                // statement selects it. PersistSecurityInfo keeps the password readable in the
                // connection string after the connection opens.
                MySqlConnectionStringBuilder schemaConBuilder = new MySqlConnectionStringBuilder();
                schemaConBuilder.Server = "localhost";
                schemaConBuilder.PersistSecurityInfo = true;
                schemaConBuilder.UserID = txtuserName.Text;
                schemaConBuilder.Password = txtPassword.Password;
                string schemaConStr = schemaConBuilder.ConnectionString;
                
                MySqlConnection schema_con = new MySqlConnection(schemaConStr);
                // A wrong user name or password is told to the user, who can correct it.
                try
                {
                    schema_con.Open();
                    // The database is created with its own command first. The same statement at
                    // the top of the script then has no effect.
                    MySqlCommand schema_create = new MySqlCommand("CREATE DATABASE  IF NOT EXISTS `syvonix4`;", schema_con);
                    schema_create.ExecuteNonQuery();
                    schema_create.Dispose();

                    // The whole script goes to the server as one multi-statement command. Every
                    // table is dropped before it is recreated, so running setup again deletes all
                    // existing data in these tables.
                    MySqlCommand create_schema = new MySqlCommand(script, schema_con);
                    create_schema.ExecuteNonQuery();
                    create_schema.Dispose();
                }
                catch (MySqlException ex)
                {
                    // The user sees the MySQL error and the window stays open. The finally block
                    // still closes the connection.
                    MessageBox.Show(ex.Message);
                    return;
                }
                finally
                {
                    schema_con.Close();
                }

                // ShowDialog blocks here until superLogin closes. This window stays hidden rather
                // than closed during that time.
                Hide();
                superLogin superLoginWindow = new superLogin();
                superLoginWindow.ShowDialog();
            }
            else
            {
                MessageBox.Show("please enter the correct information!");
            }
        }
        /// <summary>
        /// syvonix4 MYSQL Database Schema Statement
        /// </summary>
        /// <returns></returns>
        public string schema_data()
        { 
        // Builds a single semicolon-separated script. db_profileaccount holds the apiKey,
        // userName, password, host_Name and profileID columns that the report screen copies into
        // globalClass. The InnoDB tables use utf8, while the two device log tables use MyISAM with
        // latin1.
        string data = "";
        data += "CREATE DATABASE  IF NOT EXISTS `syvonix4`;";
        data += "USE `syvonix4`;";
        data += "DROP TABLE IF EXISTS accountdevice;CREATE TABLE accountdevice (  `DeviceID` int(11) NOT NULL AUTO_INCREMENT,  `assetCode` varchar(45) DEFAULT NULL,  `timeCorrection` enum('+0530','0000') NOT NULL,  `pollTime` int(5) DEFAULT NULL,  `minTimeToStoppage` int(5) DEFAULT NULL,  `minTimeToUnreachable` int(5) DEFAULT NULL,  `status` enum('ACTIVE','INACTIVE','DELETED') DEFAULT NULL, `assetName` varchar(100) DEFAULT NULL, PRIMARY KEY (`DeviceID`)) ENGINE=InnoDB DEFAULT CHARSET=utf8;";
        data += "DROP TABLE IF EXISTS db_accountasset;CREATE TABLE db_accountasset (  `assetID` int(11) NOT NULL AUTO_INCREMENT,  `assetName` varchar(100) DEFAULT NULL,  `assetCode` varchar(20) DEFAULT NULL,  `description` text,  `assetType` enum('VEHICLE','PERSON','PROPERTY') DEFAULT NULL,  `status` enum('ACTIVE','INACTIVE') DEFAULT NULL,  PRIMARY KEY (`assetID`)) ENGINE=InnoDB AUTO_INCREMENT=10 DEFAULT CHARSET=utf8;";
        data += "DROP TABLE IF EXISTS db_currentlog;CREATE TABLE db_currentlog (  `logID` int(11) NOT NULL AUTO_INCREMENT,  `assetCode` varchar(32) DEFAULT NULL,  `deviceTime` varchar(45) DEFAULT 'New',  `updatelogTime` varchar(45) DEFAULT 'New', `assetName` varchar(100) DEFAULT NULL, PRIMARY KEY (`logID`)) ENGINE=InnoDB AUTO_INCREMENT=10 DEFAULT CHARSET=utf8;";
        data += "DROP TABLE IF EXISTS db_olddatalog;CREATE TABLE db_olddatalog (  `logID` int(11) NOT NULL AUTO_INCREMENT,  `assetCode` varchar(32) DEFAULT NULL,  `deviceTime` varchar(45) DEFAULT 'New',  `startTime` varchar(45) DEFAULT 'New',  `endTime` varchar(45) DEFAULT 'New', `assetName` varchar(100) DEFAULT NULL, PRIMARY KEY (`logID`)) ENGINE=InnoDB AUTO_INCREMENT=10 DEFAULT CHARSET=utf8;";
        data += "DROP TABLE IF EXISTS db_profileaccount;CREATE TABLE db_profileaccount (  `profileID` int(11) NOT NULL AUTO_INCREMENT,  `userName` varchar(45) DEFAULT NULL,  `password` varchar(45) DEFAULT NULL,  `host_Name` varchar(45) DEFAULT NULL,  `apiKey` varchar(45) DEFAULT NULL,  `lastlogindate` datetime DEFAULT NULL,  `currentdate` datetime DEFAULT NULL,  `dataSync` enum('ENABLE','DISABLE') DEFAULT NULL,  `status` enum('ACTIVE','INACTIVE') DEFAULT NULL,  PRIMARY KEY (`profileID`)) ENGINE=InnoDB AUTO_INCREMENT=2 DEFAULT CHARSET=utf8;";
        
        data += "DROP TABLE IF EXISTS log_devicecurrenteventlog;CREATE TABLE log_devicecurrenteventlog (  `logID` int(10) NOT NULL AUTO_INCREMENT,  `logTime` datetime NOT NULL,  `assetCode` varchar(45) DEFAULT NULL,  `deviceTime` datetime NOT NULL,  `latitude` double DEFAULT NULL,  `latitudePole` char(1) DEFAULT 'N',  `longitude` double DEFAULT NULL,  `longitudePole` char(1) DEFAULT 'E',  `speedKPH` double DEFAULT NULL,  `heading` double DEFAULT NULL,  `batteryLevel` double DEFAULT NULL,  `mileAge` double NOT NULL DEFAULT '0',  `lastUpdatedAt` datetime NOT NULL, `rawInputs` varchar(45) Default NULL,  PRIMARY KEY (`logID`)) ENGINE=MyISAM AUTO_INCREMENT=10 DEFAULT CHARSET=latin1;";
        data += "DROP TABLE IF EXISTS log_deviceeventlog;CREATE TABLE log_deviceeventlog (  `logID` int(20) NOT NULL AUTO_INCREMENT,  `logTime` datetime NOT NULL,  `assetCode` varchar(32) NOT NULL,  `deviceTime` datetime NOT NULL,  `latitude` double DEFAULT NULL,  `latitudePole` char(1) DEFAULT 'N',  `longitude` double DEFAULT NULL,  `longitudePole` char(1) DEFAULT 'E',  `speedKPH` double DEFAULT NULL,  `heading` double DEFAULT NULL,  `batteryLevel` double DEFAULT NULL,  `mileAge` double NOT NULL DEFAULT '0',  `displayName` varchar(32) DEFAULT NULL,  `dataSourcePort` varchar(5) DEFAULT '0',  `serverIP` varchar(32) DEFAULT NULL,  `serverPort` varchar(5) DEFAULT '0',  `protocolID` int(10) DEFAULT '0',  `lastUpdatedAt` datetime NOT NULL, `rawInputs` varchar(45) Default NULL ,PRIMARY KEY (`logID`)) ENGINE=MyISAM AUTO_INCREMENT=86 DEFAULT CHARSET=latin1;";

        return data;
        }
        private void btn_cancel_Click(object sender, RoutedEventArgs e)
        {
            // Leaves without touching the database.
            Close();
        }

        private void btn_back_Click(object sender, RoutedEventArgs e)
        {
            // Same as cancel: closes without touching the database.
            Close();
        }
    }
}
