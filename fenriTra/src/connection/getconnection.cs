/*
 * Runs SQL text against the MySQL connection con, which comes from getDBconnection, and returns
 * the first cell, a success flag, a count plus one, a DataTable or a DataSet. Every query method
 * starts with openConnection, which opens con only when it is Closed and reports whether it did.
 * If con was already open, the command is skipped and the method returns whatever its result field
 * kept from an earlier call. None of the query methods close con, so a caller must call
 * closeConnection between queries for the next one to run.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using MySql.Data;
using MySql.Data.MySqlClient;

namespace connection
{
    public class getconnection: getDBconnection
    {
        #region Private Properties

        /// <summary>
        /// Last string from getDBString; starts empty and is what that method returns when its
        /// command is skipped.
        /// </summary>
        private string returnDBStringValue = string.Empty;

        /// <summary>
        /// Last integer from getDBInteger; stays 0 until a command has run.
        /// </summary>
        private int returnDBIntValue = 0;

        /// <summary>
        /// Records whether the latest getDBString or getDBInteger call opened the connection
        /// itself.
        /// </summary>
        private bool flag = false;

        /// <summary>
        /// Table last built by getDBDatatable; null until first filled, and returned as it stands
        /// on a skipped or failed call.
        /// </summary>
        private DataTable dt;

        /// <summary>
        /// Last DataSet filled by fatchdatavalue or getDBDataSet; a skipped getDBDataSet call
        /// returns whichever of the two filled it last.
        /// </summary>
        private DataSet ds;

        /// <summary>
        /// Last first-cell value read by fatchdatavalue, kept before the +1 is added.
        /// </summary>
        private int a;

        #endregion Private Properties

        #region public Methods

        /// <summary>
        /// True only when this call moved con from Closed to Open; any other state, such as Open or
        /// Connecting, gives false and leaves con untouched.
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

        /// <summary>
        /// True only when con was Open and this call closed it.
        /// </summary>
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

        /// <summary>
        /// spName is run as plain SQL text, not as a procedure name. Convert.ToString turns a null
        /// scalar, as from an empty result, into an empty string. cmd is disposed after it runs, so
        /// parameters must be added before the call.
        /// </summary>
        public string getDBString(string spName, MySqlCommand cmd)
        {
            flag = openConnection();
            if (flag)
            {
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = spName;
                cmd.Connection = con;
                returnDBStringValue = Convert.ToString(cmd.ExecuteScalar());
                cmd.Dispose();

                return returnDBStringValue;
            }
            
            return returnDBStringValue;
        }

        /// <summary>
        /// A null scalar, as from an empty result, converts to 0; a scalar that is not numeric
        /// throws.
        /// </summary>
        public int getDBInteger(string spName, MySqlCommand cmd)
        {
            flag = openConnection();
            if (flag)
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
            {
                return returnDBIntValue;
            }
        }

        /// <summary>
        /// True only means the command ran; no rows are read, and the reader is closed at once so
        /// the connection is free for the next command.
        /// </summary>
        public bool getDBBool(string spName, MySqlCommand cmd)
        {
            bool status = openConnection();
            if (status)
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = con;
                cmd.CommandText = (spName);
                cmd.ExecuteReader().Close();
                cmd.Dispose();
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns the first cell of the first result table plus one, e.g. 41 gives 42, while an
        /// empty table or a null cell gives 1. Errors are rethrown, and cmd is not disposed here.
        /// </summary>
        public int fatchdatavalue(string spName, MySqlCommand cmd)
        {
            if (openConnection())
            {
                try
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = con;
                    cmd.CommandText = (spName);
                    MySqlDataAdapter sda = new MySqlDataAdapter(cmd);
                    ds = new DataSet();
                    sda.Fill(ds);
                    // An empty table, or a null first value, counts from zero.
                    a = ds.Tables[0].Rows.Count == 0 || ds.Tables[0].Rows[0][0] == DBNull.Value ? 0 : Convert.ToInt32(ds.Tables[0].Rows[0][0]);
                    return (a + 1);
                }
                catch (Exception)
                {
                    throw;
                }
            }
            else
            {
                // Skipped call: the value stored by the last run, without adding one.
                return a;
            }
        }

        /// <summary>
        /// Errors are swallowed: if Fill fails, the returned table is the new one, partly filled or
        /// empty; if setup fails first, it is the earlier table or null.
        /// </summary>
        public DataTable getDBDatatable(string spName, MySqlCommand cmd)
        {
            if (openConnection())
            {
                try
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Connection = con;
                    cmd.CommandText = (spName);
                    MySqlDataAdapter sda = new MySqlDataAdapter(cmd);
                    // A fresh table on each run, so a table handed out earlier is not refilled by
                    // a later call.
                    dt = new DataTable();
                    sda.Fill(dt);
                    cmd.Dispose();
                    return dt;
                }
                catch (Exception)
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
        /// Unlike getDBDatatable, exceptions from Fill reach the caller.
        /// </summary>
        public DataSet getDBDataSet(string spName, MySqlCommand cmd)
        {
            bool status = openConnection();
            if (status)
            {
                cmd.CommandType = CommandType.Text;
                cmd.Connection = con;
                cmd.CommandText = (spName);
                MySqlDataAdapter sda = new MySqlDataAdapter(cmd);
                ds = new DataSet();
                sda.Fill(ds);
                cmd.Dispose();
                return ds;
            }
            else
                return ds;
        }

        #endregion public Methods
    }
}
