// Stand-in for the tracking web service (apiKeyfunctions.php), which cannot be reached here.
// Usage: TrackingService.exe <port> <data.json>
// It listens on 127.0.0.1:<port> and answers the form posts that the suite sends to
// /apiKeyfunctions.php (action validatehost, getallasset, getlivedata, routeplayback,
// GetDailyReportsByDateNew), each computed from the data file:
//   { "accounts": [ { "userName", "passCode", "apiKey", "hostName",
//                     "assets": [ { "assetCode", "assetName", "readings": [ { "deviceTime", "latitude",
//                       "longitude", "speedKPH", "heading", "batteryLevel", "mileAge", "displayName",
//                       "rawInputs" } ] } ] } ] }
// Every value goes out as a string, as the suite reads them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TrackingService
{
    public static class Program
    {
        private static JArray accounts;

        private static void Main(string[] args)
        {
            accounts = (JArray)JObject.Parse(File.ReadAllText(args[1]))["accounts"];
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("tracking service stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    body = reader.ReadToEnd();
                }
                JObject answer = null;
                if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/apiKeyfunctions.php")
                {
                    Dictionary<string, string> form = ReadForm(body);
                    answer = Answer(form);
                    Console.WriteLine(Field(form, "action") + " " + (string)answer["success"]);
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer == null ? "" : answer.ToString(Formatting.None));
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// Most callers send their values as they are; liveTracking percent-encodes them. Decoding
        /// leaves a plain value unchanged, so both are read the same way.
        /// </summary>
        private static Dictionary<string, string> ReadForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                    form[pair.Substring(0, equals)] = Uri.UnescapeDataString(pair.Substring(equals + 1));
            }
            return form;
        }

        private static string Field(Dictionary<string, string> form, string name)
        {
            string value;
            return form.TryGetValue(name, out value) ? value : "";
        }

        private static JObject Result(string success, string message)
        {
            return new JObject { { "success", success }, { "message", message } };
        }

        private static DateTime Time(JObject reading)
        {
            return DateTime.Parse((string)reading["deviceTime"], CultureInfo.InvariantCulture);
        }

        private static double Number(JObject reading, string name)
        {
            return double.Parse((string)reading[name], CultureInfo.InvariantCulture);
        }

        /// <summary>A reading with every value as a string, and the asset's name beside it.</summary>
        private static JObject Reading(JObject asset, JObject reading)
        {
            JObject copy = new JObject(reading.Properties().Select(p => new JProperty(p.Name, (string)p.Value)));
            copy["assetName"] = (string)asset["assetName"];
            return copy;
        }

        private static JObject Answer(Dictionary<string, string> form)
        {
            string action = Field(form, "action");
            JObject account = accounts.Children<JObject>().FirstOrDefault(a =>
                (string)a["userName"] == Field(form, "userName") && (string)a["passCode"] == Field(form, "passCode")
                && (string)a["apiKey"] == Field(form, "apiKey")
                && (action != "validatehost" || (string)a["hostName"] == Field(form, "hostName")));
            if (account == null)
                return Result("1003", "invalid userName, passCode, apiKey or hostName");
            List<JObject> assets = account["assets"].Children<JObject>().ToList();
            switch (action)
            {
                case "validatehost":
                    return Result("1002", "valid key");
                case "getallasset":
                    JObject all = Result("1001", assets.Count + " assets");
                    all["data"] = new JArray(assets.Select((a, i) => new JObject {
                        { "assetName", (string)a["assetName"] }, { "assetCode", (string)a["assetCode"] }, { "assetID", (i + 1).ToString() } }));
                    return all;
                case "getlivedata":
                    JObject live = new JObject();
                    foreach (string code in Field(form, "assetCode").Split(','))
                    {
                        JObject asset = assets.FirstOrDefault(a => (string)a["assetCode"] == code);
                        if (asset != null)
                            live[code] = new JArray(asset["readings"].Children<JObject>().OrderBy(Time).Reverse().Take(1).Select(r => Reading(asset, r)));
                    }
                    return live;
                case "routeplayback":
                    DateTime from = DateTime.Parse(Field(form, "startdatetime"), CultureInfo.InvariantCulture);
                    DateTime to = DateTime.Parse(Field(form, "enddatetime"), CultureInfo.InvariantCulture);
                    JObject routeAsset = assets.FirstOrDefault(a => (string)a["assetCode"] == Field(form, "assetCode"));
                    List<JObject> route = routeAsset == null ? new List<JObject>() : routeAsset["readings"].Children<JObject>()
                        .Where(r => Time(r) >= from && Time(r) <= to).OrderBy(Time).Select(r => Reading(routeAsset, r)).ToList();
                    JObject playback = route.Count > 0 ? Result("1001", route.Count + " readings") : Result("2002", "no data found");
                    playback["count"] = new JArray(route);
                    return playback;
                case "GetDailyReportsByDateNew":
                    // One summary a day of the window; an end with no time of day covers that whole day.
                    string end = Field(form, "enddatetime");
                    DateTime first = DateTime.Parse(Field(form, "startdatetime"), CultureInfo.InvariantCulture);
                    DateTime last = DateTime.Parse(end, CultureInfo.InvariantCulture);
                    if (!end.Contains(":"))
                        last = last.AddDays(1).AddTicks(-1);
                    JObject reportAsset = assets.FirstOrDefault(a => (string)a["assetCode"] == Field(form, "assetCode"));
                    JArray days = new JArray();
                    if (reportAsset != null)
                        foreach (IGrouping<DateTime, JObject> day in reportAsset["readings"].Children<JObject>()
                            .Where(r => Time(r) >= first && Time(r) <= last).OrderBy(Time).GroupBy(r => Time(r).Date))
                        {
                            JObject start = day.First(), stop = day.Last();
                            JObject fastest = day.OrderByDescending(r => Number(r, "speedKPH")).First();
                            days.Add(new JObject {
                                { "startLatitude", (string)start["latitude"] }, { "startLongitude", (string)start["longitude"] },
                                { "startDeviceTime", (string)start["deviceTime"] },
                                { "endLatitude", (string)stop["latitude"] }, { "endLongitude", (string)stop["longitude"] },
                                { "endDeviceTime", (string)stop["deviceTime"] },
                                { "maxSpeed", (string)fastest["speedKPH"] }, { "maxSpeedDateTime", (string)fastest["deviceTime"] },
                                { "maxSpeedLatitude", (string)fastest["latitude"] }, { "maxSpeedLongitude", (string)fastest["longitude"] },
                                // mileAge is in metres; the reports show km.
                                { "distance", ((Number(stop, "mileAge") - Number(start, "mileAge")) / 1000).ToString(CultureInfo.InvariantCulture) },
                                { "reportDate", day.Key.ToString("yyyy-MM-dd") } });
                        }
                    return new JObject { { "response", new JObject { { "data", days } } } };
                default:
                    return Result("1004", "unknown action " + action);
            }
        }
    }
}
