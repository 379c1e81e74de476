/*
 * Gives derived classes a shared MySQL connection, set up for the local syvonix4 database when
 * constructed.
 */
using System.Data.SqlClient;

using MySql.Data;
using MySql.Data.MySqlClient;



namespace connection
{
    public abstract class getDBconnection
    {
        /// <summary>
        /// Created but not opened here, so subclasses must open and close it themselves.
        /// </summary>
        protected MySqlConnection con = new MySqlConnection();
        public getDBconnection()
        {
            con.ConnectionString = @"server=localhost;database=syvonix4;uid=root;pwd=YOUR_DB_PASSWORD;";
        }
    }
}
