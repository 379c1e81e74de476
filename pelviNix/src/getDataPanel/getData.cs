/*
 * Builds an application/x-www-form-urlencoded POST to the service address in syvonix.globalClass,
 * sends it, and returns the reply body as a string for the caller to parse. All three methods
 * follow the same steps: percent-encode the shared credentials plus an action name, write the
 * ASCII bytes with a matching ContentLength, then read the whole response. The credentials and
 * address are read from globalClass at call time, so they carry whatever values were last stored
 * there. Only the live-data request also reads local data, collecting asset codes through
 * module1Panel.module1.SelectAllAssets.
 */
using System;
using System.Text;
using System.Data;
using System.Net;
using System.IO;
namespace getDataPanel
{
    /// <summary>
    /// Posts form data to the tracking service and returns the raw response text; parsing is left
    /// to the caller.
    /// </summary>
    public static class getData
    {
        private static DataTable dt;
        private static DataTable dt1;
        private static int returnIntVal = 0;
        private static int parentID = 0;

        /// <summary>
        /// Requests the latest readings for the stored assets: codes A1 and A2 go out as
        /// assetCode=A1%2CA2, because the joined list is percent-encoded like every other value.
        /// </summary>
        public static string Get_Devicecurrenteventlog()
        {
            string findStrinForDevice = "";

            // An empty asset table yields an empty assetCode field, and the request is still sent.
            DataTable dt = module1Panel.module1.SelectAllAssets();
            if (dt.Rows.Count > 0)
            {
                // Codes are taken in row order with no de-duplication, so a repeated code is sent
                // twice.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    findStrinForDevice += dt.Rows[i]["assetCode"].ToString() + ",";
                }
            }

            // Drops the separator after the last code, e.g. "A1,A2," becomes "A1,A2".
            findStrinForDevice = findStrinForDevice.TrimEnd(',');
            System.Text.ASCIIEncoding asci1 = new System.Text.ASCIIEncoding();
            // Each value is percent-encoded, so an '&' or '=' inside a credential or asset code
            // stays inside its form field.
            string postData1 = "userName=" + Uri.EscapeDataString(syvonix.globalClass.userName) + "&passCode=" + Uri.EscapeDataString(syvonix.globalClass.password1) + "&apiKey=" + Uri.EscapeDataString(syvonix.globalClass.apiKey) + "&assetCode=" + Uri.EscapeDataString(findStrinForDevice) + "&action=getlivedata";
            // ASCII encoding turns any non-ASCII character into '?', and ContentLength must match
            // this byte count exactly.
            byte[] postBytes1 = asci1.GetBytes(postData1);
            WebRequest registerRequest1 = WebRequest.Create(syvonix.globalClass.apiUrl);
            registerRequest1.Method = "POST";
            registerRequest1.ContentType = "application/x-www-form-urlencoded";
            registerRequest1.ContentLength = postBytes1.Length;
            // The whole body is written and the request stream closed before GetResponse, which
            // then waits for the reply.
            Stream stream1 = registerRequest1.GetRequestStream();
            stream1.Write(postBytes1, 0, postBytes1.Length);
            stream1.Close();

            // Any network failure or non-success HTTP status throws here; nothing in this class
            // catches it.
            WebResponse registerResponse1 = registerRequest1.GetResponse();
            stream1 = registerResponse1.GetResponseStream();

            string responseString1 = "";
            // StreamReader decodes the reply as UTF-8 unless a byte order mark says otherwise, and
            // disposing it also closes the response stream.
            using (StreamReader sr = new StreamReader(stream1))
            {
                responseString1 = sr.ReadToEnd();
            }
            return responseString1;
        }

        /// <summary>
        /// Asks the service to validate the host. This is the only request here that sends
        /// hostName, and Program accepts the key only when the reply's success field is "1002".
        /// </summary>
        public static string check_valid_key()
        {
            System.Text.ASCIIEncoding asci = new System.Text.ASCIIEncoding();
            string postData = "hostName=" + Uri.EscapeDataString(syvonix.globalClass.hostName) + "&userName=" + Uri.EscapeDataString(syvonix.globalClass.userName) + "&passCode=" + Uri.EscapeDataString(syvonix.globalClass.password1) + "&apiKey=" + Uri.EscapeDataString(syvonix.globalClass.apiKey) + "&action=validatehost";
            byte[] postBytes = asci.GetBytes(postData);
            WebRequest registerRequest = WebRequest.Create(syvonix.globalClass.apiUrl);
            registerRequest.Method = "POST";
            registerRequest.ContentType = "application/x-www-form-urlencoded";
            registerRequest.ContentLength = postBytes.Length;
            Stream stream = registerRequest.GetRequestStream();
            stream.Write(postBytes, 0, postBytes.Length);
            stream.Close();

            WebResponse registerResponse = registerRequest.GetResponse();
            stream = registerResponse.GetResponseStream();
            string responseString = "";
            using (StreamReader sr = new StreamReader(stream))
            {
                responseString = sr.ReadToEnd();
            }

            // The reader's disposal has already closed this stream, so these further calls have no
            // effect.
            stream.Dispose();
            stream.Close();
            return responseString;
        }

        /// <summary>
        /// Sends only the credentials with action getallasset; Program reads the reply's data list
        /// of asset names and codes to update its local asset rows.
        /// </summary>
        public static string Get_All_asset()
        {
            System.Text.ASCIIEncoding asci = new System.Text.ASCIIEncoding();
            string postData = "userName=" + Uri.EscapeDataString(syvonix.globalClass.userName) + "&passCode=" + Uri.EscapeDataString(syvonix.globalClass.password1) + "&apiKey=" + Uri.EscapeDataString(syvonix.globalClass.apiKey) + "&action=getallasset";
            byte[] postBytes = asci.GetBytes(postData);
            WebRequest registerRequest = WebRequest.Create(syvonix.globalClass.apiUrl);
            registerRequest.Method = "POST";
            registerRequest.ContentType = "application/x-www-form-urlencoded";
            registerRequest.ContentLength = postBytes.Length;
            Stream stream = registerRequest.GetRequestStream();
            stream.Write(postBytes, 0, postBytes.Length);
            stream.Close();

            WebResponse registerResponse = registerRequest.GetResponse();
            stream = registerResponse.GetResponseStream();
            string responseString = "";
            using (StreamReader sr = new StreamReader(stream))
            {
                responseString = sr.ReadToEnd();
            }
            return responseString;
        }
    }
}
