/*
 * Wraps one MySqlConnection per instance and runs caller-built MySqlCommand objects as text SQL.
 * The spName argument is used as the command text. Each query helper runs its command only when
 * openConnection actually moved the connection from Closed to Open. None of the helpers closes it,
 * so closeConnection must be called between queries. Otherwise the next helper skips its command
 * and returns the value cached in its field from the previous call: the last string, integer,
 * table or data set.
 */
using System;
using MySql.Data.MySqlClient;
using System.Windows;

namespace connection
{
    public abstract class getDBconnection
    {
        protected MySqlConnection con = new MySqlConnection();
        public getDBconnection()
        {
            // The connection string is set once per instance. The connection is opened only by
            // openConnection.
            con.ConnectionString = "server=localhost;database=syvonix4;uid=root;pwd=YOUR_DB_PASSWORD;";
        }
    }

    public class getconnection : getDBconnection
    {
        /// <summary>
        /// These fields hold the last results, and they are what the helpers return when the
        /// connection could not be opened.
        /// </summary>
        private String returnDBStringValue = string.Empty;
        private int returnDBIntValue = 0;
        private System.Data.DataTable dt;
        private System.Data.DataSet ds;
        int a;
        private bool flag = false;
        /// <summary>
        /// Returns true only for the transition from Closed to Open. Any other state, including an
        /// already open connection, returns false without touching it.
        /// </summary>
        public bool openConnection()
        {

            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
                return true;
            }
            else return false;

        }

        /// <summary>
        /// Returns true only when the connection was Open and has now been closed.
        /// </summary>
        public bool closeConnection()
        {

            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
                return true;
            }
            else return false;
        }

        public string getDBString(string spName, MySqlCommand cmd)
        {
            flag = openConnection();
            if (flag == true)
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = spName;
                cmd.Connection = con;
                // ExecuteScalar returns the first column of the first row. Convert.ToString turns
                // null or DBNull into an empty string.
                returnDBStringValue = Convert.ToString(cmd.ExecuteScalar());
                cmd.Dispose();
                return returnDBStringValue;

            }
            else
            return returnDBStringValue;
        }

        public int getDBInteger(string spName, MySqlCommand cmd)
        {
            flag = openConnection();
            if (flag == true)
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.CommandText = spName;
                cmd.Connection = con;
                // A text command has no return value, so the first cell of the result is the integer.
                returnDBIntValue = Convert.ToInt32(cmd.ExecuteScalar());
                cmd.Dispose();
                return returnDBIntValue;
            }
            else
            return returnDBIntValue;
        }

        /// <summary>
        /// Intended for statements with no rows of interest, such as inserts or updates. A failing
        /// statement throws from ExecuteReader.
        /// </summary>
        public bool getDBBool(string spName, MySqlCommand cmd)
        {
            bool flag = openConnection();
            if (flag == true)
            {

                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Connection = con;
                cmd.CommandText = spName;
                // The reader is closed unread. True is returned whenever the connection was opened.
                cmd.ExecuteReader().Close();
                cmd.Dispose();
                return true;

            }
            else return false;
        }
        /// <summary>
        /// Returns the first cell of the first row plus one; a stored 41 gives 42, and no value gives
        /// 1. A failed query throws; on an unopened connection the previous value is returned.
        /// </summary>
        public int fatchdatavalue(string spName, MySqlCommand cmd)
        {
            bool flag = openConnection();
            if (flag == true)
            {
                try
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Connection = con;
                    cmd.CommandText = spName;
                    MySqlDataAdapter da = new MySqlDataAdapter(cmd);
                    ds = new System.Data.DataSet();
                    da.Fill(ds);
                    // An empty table, or a null first value, counts from zero.
                    a = ds.Tables[0].Rows.Count == 0 || ds.Tables[0].Rows[0][0] == DBNull.Value ? 0 : Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    return a + 1;
                }
                catch (Exception es)
                {
                    // The rethrow keeps the original stack trace. The connection stays open
                    // afterwards.
                    throw;
                }
            }
            else
            {
                return a;
            }
        }


        /// <summary>
        /// Any exception is caught, and dt is returned. If Fill failed, dt is the new, empty or
        /// partly filled table, so a failed query looks like a short result. If an earlier step
        /// failed, dt is the table from the previous call.
        /// </summary>
        public System.Data.DataTable getDBDatatable(string spName, MySqlCommand cmd)
        {
            bool flag = openConnection();
            if (flag == true)
            {
                try
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.Connection = con;
                    cmd.CommandText = spName;
                    MySqlDataAdapter da = new MySqlDataAdapter(cmd);
                    dt = new System.Data.DataTable();
                    da.Fill(dt);
                    cmd.Dispose();
                    return dt;
                }
                catch (Exception es)
                {
                    return dt;
                }
            }
            else
            {
                return dt;
            }
        }

        /// <summary>
        /// Unlike getDBDatatable, exceptions propagate here. This method shares the ds field with
        /// fatchdatavalue, so an unopened connection returns whichever of the two set it last.
        /// </summary>
        public System.Data.DataSet getDBDataSet(string spName, MySqlCommand cmd)
        {
            bool flag = openConnection();
            if (flag == true)
            {
                cmd.CommandType = System.Data.CommandType.Text;
                cmd.Connection = con;
                cmd.CommandText = spName;
                MySqlDataAdapter da = new MySqlDataAdapter(cmd);
                ds = new System.Data.DataSet();
                da.Fill(ds);
                cmd.Dispose();
                return ds;

            }
            else
            return ds;


        }
    }
}
