/*
 * Sends form-encoded POST requests to syvonix.globalClass.apiUrl and returns each raw response
 * body as a string. Each instance holds its own module1Panel.module1, which
 * Get_Devicecurrenteventlog asks for the asset list so that one request carries every code.
 * check_valid_key and Get_All_asset send only the credentials and an action. The nested classes
 * are plain data shapes whose properties are all strings, numbers and times included, so values
 * read into them still need parsing. Nothing is caught, so network and server errors reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using MySql.Data.MySqlClient;
using System.Data;
using System.Net;
using System.IO;

namespace getDataPanel
{
    public class getData
    {

        /// <summary>
        /// Created along with each getData instance, so every instance queries through its own
        /// module1 object.
        /// </summary>
        private module1Panel.module1 module = new module1Panel.module1();
        private DataTable dt;
        private DataTable dt1;

        int parentID = 0;

        BackgroundWorker bw = new BackgroundWorker();

        private int returnIntVal = 0;

        public string Get_Devicecurrenteventlog()
        {
            string assetCode = "";
            // With no assets, the loop is skipped and the request goes out with an empty
            // assetCode.
            DataTable datatable = module.SelectAllAssets();
            if (datatable.Rows.Count > 0)
            {
                for (int i = 0; i < datatable.Rows.Count; i++)
                {
                    // A comma follows each code: rows X and Y give "X,Y,", and the TrimEnd below
                    // removes the trailing commas to leave "X,Y".
                    assetCode = assetCode + datatable.Rows[i]["assetCode"].ToString();
                    assetCode = assetCode + ",";
                }
            }

            assetCode = assetCode.TrimEnd(',');
            ASCIIEncoding encoding1 = new ASCIIEncoding();
            // Uri.EscapeDataString stops an & or = inside a credential or code from splitting the
            // body into extra fields.
            string postData1 = "userName=" + Uri.EscapeDataString(syvonix.globalClass.userName) + "&passCode=" + Uri.EscapeDataString(syvonix.globalClass.password1) + "&apiKey=" +
               Uri.EscapeDataString(syvonix.globalClass.apiKey) + "&assetCode=" + Uri.EscapeDataString(assetCode) + "&action=getlivedata";
            // Escaped text is pure ASCII, so ASCIIEncoding drops nothing and the byte length
            // equals the string length.
            byte[] data1 = encoding1.GetBytes(postData1);

            string uri = syvonix.globalClass.apiUrl;
            WebRequest request1 = WebRequest.Create(uri);
            request1.Method = "POST";
            request1.ContentType = "application/x-www-form-urlencoded";
            // This must be set before GetRequestStream, because it cannot be changed once the
            // stream is open.
            request1.ContentLength = data1.Length;
            Stream stream1 = request1.GetRequestStream();
            stream1.Write(data1, 0, data1.Length);
            stream1.Close();
            // GetResponse throws a WebException for an error status, so only successful replies
            // are read below.
            WebResponse response1 = request1.GetResponse();
            stream1 = response1.GetResponseStream();
            string userDetail = "";

            // StreamReader decodes the reply as UTF-8 unless a byte order mark says otherwise.
            using (StreamReader sr = new StreamReader(stream1))
            {
                userDetail = sr.ReadToEnd();
            }

            return userDetail;

        }

        /// <summary>
        /// Gives Json.NET names for the same fields the form bodies send. JsonProperty pins each
        /// key, so renaming a property does not change the JSON.
        /// </summary>
        public class userKey
        {
            [Newtonsoft.Json.JsonProperty(PropertyName = "userName")]
            public string userName { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "passCode")]
            public string passCode { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "apiKey")]
            public string apiKey { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "action")]
            public string action { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "hostName")]
            public string hostName { get; set; }
            [Newtonsoft.Json.JsonProperty(PropertyName = "assetCode")]
            public string assetCode { get; set; }
        }


        public string check_valid_key()
        {

            ASCIIEncoding encoding1 = new ASCIIEncoding();
            // Only validatehost sends hostName along with the credentials.
            string postData1 = "hostName=" + Uri.EscapeDataString(syvonix.globalClass.hostName) + "&userName=" + Uri.EscapeDataString(syvonix.globalClass.userName) + "&passCode=" + Uri.EscapeDataString(syvonix.globalClass.password1) + "&apiKey=" +
               Uri.EscapeDataString(syvonix.globalClass.apiKey) + "&action=validatehost";
            byte[] data1 = encoding1.GetBytes(postData1);

            string uri = syvonix.globalClass.apiUrl;
            WebRequest request1 = WebRequest.Create(uri);
            request1.Method = "POST";
            request1.ContentType = "application/x-www-form-urlencoded";
            request1.ContentLength = data1.Length;
            Stream stream1 = request1.GetRequestStream();
            stream1.Write(data1, 0, data1.Length);
            stream1.Close();
            WebResponse response1 = request1.GetResponse();
            stream1 = response1.GetResponseStream();
            string userDetail = "";

            using (StreamReader sr = new StreamReader(stream1))
            {
                userDetail = sr.ReadToEnd();
            }

            stream1.Dispose();
            stream1.Close();

            return userDetail;

        }

        /// <summary>
        /// These classes carry no attributes, so Json.NET matches their property names to JSON
        /// keys, ignoring case, when reading.
        /// </summary>
        public class result
        {
            public string success { get; set; }
            public string message { get; set; }
        }

        public class Account_Asset
        {

            public string assetName { get; set; }
            public string assetCode { get; set; }
        }

        public class total_Asset
        {

            public string message { get; set; }
            /// <summary>
            /// Stays null when the JSON has no data key.
            /// </summary>
            public List<Account_Asset> data { get; set; }

        }

        /// <summary>
        /// Every value here is a string, coordinates and speeds included, so a caller must convert
        /// it before any numeric use.
        /// </summary>
        public class Device_Log_data
        {
            public string assetcodesuccess { get; set; }
            public string assetcodemessage { get; set; }
            public string deviceTime { get; set; }
            public string latitude { get; set; }
            public string longitude { get; set; }
            public string speedKPH { get; set; }
            public string heading { get; set; }
            public string batteryLevel { get; set; }
            public string mileAge { get; set; }
            public string displayName { get; set; }
            public string rawInputs { get; set; }


        }

        public class Device_Log
        {
            public string success { get; set; }
            public string message { get; set; }
        }




        public string Get_All_asset()
        {

            ASCIIEncoding encoding1 = new ASCIIEncoding();
            string postData1 = "userName=" + Uri.EscapeDataString(syvonix.globalClass.userName) + "&passCode=" + Uri.EscapeDataString(syvonix.globalClass.password1) + "&apiKey=" +
               Uri.EscapeDataString(syvonix.globalClass.apiKey) + "&action=getallasset";
            byte[] data1 = encoding1.GetBytes(postData1);

            string uri = syvonix.globalClass.apiUrl;
            WebRequest request1 = WebRequest.Create(uri);
            request1.Method = "POST";
            request1.ContentType = "application/x-www-form-urlencoded";
            request1.ContentLength = data1.Length;
            Stream stream1 = request1.GetRequestStream();
            stream1.Write(data1, 0, data1.Length);
            stream1.Close();
            WebResponse response1 = request1.GetResponse();
            stream1 = response1.GetResponseStream();
            string userDetail = "";

            using (StreamReader sr = new StreamReader(stream1))
            {
                userDetail = sr.ReadToEnd();
            }

            return userDetail;

        }


    }
}
