/*
 * Posts form-encoded requests to the address in globalClass.apiUrl and returns the raw response
 * body as a string, leaving all parsing to the caller. Each static method builds its own body from
 * the credential fields in globalClass plus a fixed action name, writes it, then reads the whole
 * reply. Get_Devicecurrenteventlog first reads the asset table through
 * module1Panel.module1.SelectAllAssets so that one request carries every asset code. Nothing is
 * caught here, so network and server errors reach the caller.
 */
using System;
using System.Data;
using System.Text;
using MySql.Data;
using MySql.Data.MySqlClient;
using connection;
using System.Net;
using System.IO;
using syvonix;

namespace getDataPanel
{
    public static class getData
    {
        private static DataTable dt = null;
        private static DataTable dt1 = null;
        private static int returnIntVal = 0;
        private static int parentID = 0;

        public static string Get_Devicecurrenteventlog()
        {
            string assetid = "";
            // SelectAllAssets returns an empty table when its query fails, so a database error
            // looks the same as having no assets, and the request still goes out with an empty
            // assetCode.
            DataTable devicelog = module1Panel.module1.SelectAllAssets();
            if (devicelog.Rows.Count > 0)
            {
                for (int i = 0; i < devicelog.Rows.Count; i++)
                {
                    // A comma follows each code: rows A1 and B2 build "A1,B2,", which the TrimEnd
                    // below turns into "A1,B2".
                    assetid = assetid + devicelog.Rows[i]["assetCode"].ToString() + ",";
                }
            }
            // TrimEnd strips every trailing comma, not just the last one.
            assetid = assetid.TrimEnd(',');
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            // Each value passes through Uri.EscapeDataString, so an & or = inside a password or
            // asset code cannot split the body into extra fields. The action is a fixed literal
            // and is not escaped.
            string postData = "userName=" + Uri.EscapeDataString(globalClass.userName) + "&passCode=" + Uri.EscapeDataString(globalClass.password1) + "&apiKey=" + Uri.EscapeDataString(globalClass.apiKey) + "&assetCode=" + Uri.EscapeDataString(assetid) + "&action=" + "getlivedata";
            // After escaping, every character is ASCII, so the ASCII encoder drops nothing and the
            // byte count equals the string length.
            byte[] data = encoding.GetBytes(postData);
            WebRequest request = WebRequest.Create(globalClass.apiUrl);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must be set before GetRequestStream is called, because it cannot be
            // changed once the stream is open.
            request.ContentLength = data.Length;
            Stream stream = request.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();
            // GetResponse throws a WebException when the server answers with an error status, so
            // only successful replies reach the read below.
            WebResponse response = request.GetResponse();
            stream = response.GetResponseStream();
            string responseString = "";
            using (StreamReader sr = new StreamReader(stream))
            {
                responseString = sr.ReadToEnd();
            }
            return responseString;
        }

        public static string check_valid_key()
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            // validatehost is the only action that also sends hostName.
            string postData = "hostName=" + Uri.EscapeDataString(globalClass.hostName) + "&userName=" + Uri.EscapeDataString(globalClass.userName) + "&passCode=" + Uri.EscapeDataString(globalClass.password1) + "&apiKey=" + Uri.EscapeDataString(globalClass.apiKey) + "&action=" + "validatehost";
            byte[] data = encoding.GetBytes(postData);
            WebRequest request = WebRequest.Create(globalClass.apiUrl);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = data.Length;
            Stream stream = request.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();
            WebResponse response = request.GetResponse();
            stream = response.GetResponseStream();
            string responseString = "";
            using (StreamReader sr = new StreamReader(stream))
            {
                responseString = sr.ReadToEnd();
            }
            stream.Dispose();
            stream.Close();
            return responseString;
        }

        public static string Get_All_asset()
        {
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
            string postData = "userName=" + Uri.EscapeDataString(globalClass.userName) + "&passCode=" + Uri.EscapeDataString(globalClass.password1) + "&apiKey=" + Uri.EscapeDataString(globalClass.apiKey) + "&action=" + "getallasset";
            byte[] data = encoding.GetBytes(postData);
            WebRequest request = WebRequest.Create(globalClass.apiUrl);
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = data.Length;
            Stream stream = request.GetRequestStream();
            stream.Write(data, 0, data.Length);
            stream.Close();
            WebResponse response = request.GetResponse();
            stream = response.GetResponseStream();
            string responseString = "";
            using (StreamReader sr = new StreamReader(stream))
            {
                responseString = sr.ReadToEnd();
            }
            return responseString;
        }
    }
}
