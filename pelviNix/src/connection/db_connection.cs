/*
 * Wraps one MySQL connection per object and runs SQL text through caller-built commands. The
 * results come back as a scalar string or integer, a success flag, a first cell plus one, a
 * DataTable or a DataSet. Each query method first calls openConnection and runs only when that
 * call actually opened the connection. None of them closes it, so callers must call
 * closeConnection after each query. Otherwise the next call finds the connection open and returns
 * the field left from an earlier call instead of querying.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace connection
{
    public abstract class getDBconnection
    {
        /// <summary>
        /// Created once per object, and every method of the derived class runs on this same
        /// connection.
        /// </summary>
        protected MySqlConnection con = new MySqlConnection();
        public getDBconnection()
        {
            con.ConnectionString = "server=localhost;database=syvonix4;uid=root;pwd=YOUR_DB_PASSWORD;";
        }
    }
    public class getconnection : getDBconnection
    {
        /// <summary>
        /// These result fields persist between calls and are returned unchanged when a method does
        /// not run its query.
        /// </summary>
        string returnDBStringValue = string.Empty;
        int returnDBIntValue = 0;
        bool flag = false;
        DataTable dt;
        /// <summary>
        /// Shared by fatchdatavalue and getDBDataSet, so either one can return a DataSet the other
        /// built.
        /// </summary>
        DataSet ds;
        int a;
        /// <summary>
        /// Returns true only when it moved the connection from Closed to Open, so an already open
        /// connection gives false and the query methods skip their work.
        /// </summary>
        public bool openConnection()
        {

            if (con.State == System.Data.ConnectionState.Closed)
            {
                con.Open();
                return true;
            }
            else
                return false;
        }
        public bool closeConnection()
        {
            if (con.State == System.Data.ConnectionState.Open)
            {
                con.Close();
                return true;
            }
            else
                return false;
        }
        public string getDBString(string spName, MySqlCommand cmd)
        {
            flag = openConnection();
            if (flag == true)
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = spName;
                cmd.Connection = con;
                // Convert.ToString turns a null result into an empty string.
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
                cmd.CommandType = CommandType.Text;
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
        /// The statement is run and its reader closed at once, so true only means the statement
        /// was sent without throwing. It does not mean any rows matched.
        /// </summary>
        public bool getDBBool(string spName, MySqlCommand cmd)
        {

            // This local shadows the flag field, which keeps the value from the last getDBString
            // or getDBInteger call.
            bool flag = openConnection();
            if (flag == true)
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = con;
                cmd.CommandText = spName;
                cmd.ExecuteReader().Close();
                cmd.Dispose();
                return true;
            }
            else
                return false;
        }
        public int fatchdatavalue(string spName, MySqlCommand cmd)
        {

            bool flag = openConnection();
            if (flag == true)
            {
                try
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = con;
                    cmd.CommandText = spName;
                    MySqlDataAdapter da = new MySqlDataAdapter(cmd);
                    ds = new DataSet();
                    da.Fill(ds);
                    // With a first cell of 41, a keeps 41 and the method returns 42, and a later
                    // failed call then returns 41.
                    a = Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    return a + 1;
                }
                catch (Exception) {
                    // Any failure, including a result with no rows, ends here without disposing
                    // cmd.
                    return a;
                }

            }
            else
            {
                return a;
            }
        }
        public DataTable getDBDatatable(string spName, MySqlCommand cmd)
        {

            bool flag = openConnection();
            if (flag == true)
            {
                try
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = con;
                    cmd.CommandText = spName;
                    MySqlDataAdapter da = new MySqlDataAdapter(cmd);
                    // dt is replaced before Fill, so if Fill throws, the catch returns this new
                    // table rather than an earlier one.
                    dt = new DataTable();
                    da.Fill(dt);
                    cmd.Dispose();
                    return dt;
                }
                catch (Exception) {
                    return dt;
                }
            }
            else
            {
                // Before any table has been built, dt is still null here.
                return dt;
            }
        }
        public DataSet getDBDataSet(string spName, MySqlCommand cmd)
        {

            bool flag = openConnection();
            if (flag == true)
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = con;
                cmd.CommandText = spName;
                MySqlDataAdapter da = new MySqlDataAdapter(cmd);
                ds = new DataSet();
                // Without a try block, a failing query throws to the caller and leaves the
                // connection open.
                da.Fill(ds);
                cmd.Dispose();
                return ds;
            }
            else
                return ds;
        }
    }
}
