/*
 * Starts one background synchronisation pass while the main thread sits in a Windows message loop.
 * The worker reads the first profile row into static globalClass fields. It checks the network and
 * the key through getData. It passes each returned asset to module1's update methods, then stores
 * the live readings for every asset that SelectAllAssets returns. Progress markers and error
 * messages are appended to a dated text file by LogFileWrite. Exceptions thrown outside the
 * worker's own try reach bw_RunWorkerCompleted. The nested classes are the shapes Newtonsoft maps
 * the JSON responses onto.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace pelviNix
{
  public static class Program
  {
    /// <summary>
    /// Shared worker instance; Main attaches the handlers before starting it.
    /// </summary>
    public static BackgroundWorker bw = new BackgroundWorker();

    [DllImport("kernel32.dll", EntryPoint = "FreeConsole", ExactSpelling = true, SetLastError = true)]
    private static extern bool FreeConsole();

    private static void Main(string[] args)
    {
      // Detaches the process from its console, so nothing the worker later writes with Console
      // appears in a console window.
      FreeConsole();
      bw.WorkerReportsProgress = true;
      bw.WorkerSupportsCancellation = true;
      bw.ProgressChanged += new ProgressChangedEventHandler(bw_ProgressChanged);
      bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bw_RunWorkerCompleted);
      bw.DoWork += new DoWorkEventHandler(bw_DoWork);
      if (!bw.IsBusy)
      {
        LogFileWrite("start");
        bw.RunWorkerAsync();
        Thread.Sleep(1000);
      }
      // Runs a message loop with no form; nothing here calls Application.Exit, so the process
      // stays alive after the worker finishes.
      Application.Run();
    }

    public static void bw_DoWork(object sender, DoWorkEventArgs e)
    {
      bw = sender as BackgroundWorker;
      LogFileWrite("success");
      Application.DoEvents();
      // Only the first profile row is used; an empty table skips the whole pass without logging
      // anything beyond "success".
      DataTable profile = module1Panel.module1.loginUser1();
      if (profile.Rows.Count > 0)
      {
        syvonix.globalClass.apiKey = profile.Rows[0]["apiKey"].ToString();
        syvonix.globalClass.userName = profile.Rows[0]["userName"].ToString();
        syvonix.globalClass.password1 = profile.Rows[0]["password"].ToString();
        syvonix.globalClass.hostName = profile.Rows[0]["host_Name"].ToString();
        // Throws FormatException if profileID is not an integer string; this sits outside the try,
        // so the error is logged when the worker completes.
        syvonix.globalClass.userID = Convert.ToInt32(profile.Rows[0]["profileID"].ToString());
        try
        {
          // Reachability probe to the ping host with a 40-second timeout; a ping failure throws
          // and is logged by the catch below.
          if (new Ping().Send(syvonix.globalClass.pingHost, 40000, new byte[32], new PingOptions()).Status == IPStatus.Success)
          {
            string checkValidKey = getDataPanel.getData.check_valid_key();
            // Only the status string "1002" continues the sync; any other value takes the "wrong
            // information!" branch, which then blocks on ReadLine.
            if (JsonConvert.DeserializeObject<result>(checkValidKey).success == "1002")
            {
              LogFileWrite("success1");
              string assetJson = getDataPanel.getData.Get_All_asset();
              total_Asset total_Asset = JsonConvert.DeserializeObject<total_Asset>(assetJson);
              // A response whose data list is null throws here; the catch below logs the message
              // and the rest of the pass is abandoned.
              for (int index = 0; index < total_Asset.data.Count; ++index)
              {
                LogFileWrite("success2");
                // The three follow-up calls run only when updateAsset returns true for that asset.
                if (module1Panel.module1.updateAsset(total_Asset.data[index].assetName, total_Asset.data[index].assetCode))
                {
                  module1Panel.module1.updateAccountDevice(total_Asset.data[index].assetCode, 10, 300, 1800, total_Asset.data[index].assetName);
                  module1Panel.module1.update_currentlog(total_Asset.data[index].assetCode, "New", "New", total_Asset.data[index].assetName);
                  module1Panel.module1.update_olddatalog(total_Asset.data[index].assetCode, total_Asset.data[index].assetName);
                }
              }
              string liveLogJson = getDataPanel.getData.Get_Devicecurrenteventlog();
              string assetName = "";
              string assetCode = "";
              // JObject.Parse throws if the response is not a JSON object, which also ends the
              // pass through the catch.
              JObject liveLog = JObject.Parse(liveLogJson);
              DataTable assets = module1Panel.module1.SelectAllAssets();
              if (assets.Rows.Count > 0)
              {
                for (int index = 0; index < assets.Rows.Count; ++index)
                {
                  assetCode = assets.Rows[index]["assetCode"].ToString();
                  assetName = assets.Rows[index]["assetName"].ToString();
                  // An asset with no event-log row yet has no stored time, so each reading is new.
                  DataTable lastEvent = module1Panel.module1.Selectdeviceeventlog(assetCode);
                  // The comparison at the skip check is done on strings, so a reading is treated
                  // as already stored only when both values render identically in the current
                  // culture.
                  string lastDeviceTime = lastEvent.Rows.Count > 0 ? lastEvent.Rows[0]["deviceTime"].ToString() : "";
                  // An asset code the response has no array for is skipped.
                  JArray readings = (JArray) liveLog[assetCode];
                  if (readings == null)
                    continue;
                  for (int index1 = 0; index1 < readings.Count; ++index1)
                  {
                    JObject reading = (JObject) readings[index1];
                    LogFileWrite("success3");
                    // Parsed with the current culture, unlike the numeric fields below, which use
                    // the invariant culture so that "12.5" reads as 12.5 on any locale. A
                    // malformed value in any field throws and stops every remaining reading and
                    // asset.
                    string deviceTime = Convert.ToDateTime((string) reading["deviceTime"]).ToString();
                    // The current-log row is refreshed only when this update reports success.
                    if (module1Panel.module1.updatelog_devicecurrenteventlog(Convert.ToDateTime((string) reading["deviceTime"]), assetCode, Convert.ToDateTime((string) reading["deviceTime"]), Convert.ToDouble((string) reading["latitude"], CultureInfo.InvariantCulture), Convert.ToDouble((string) reading["longitude"], CultureInfo.InvariantCulture), Convert.ToDouble((string) reading["speedKPH"], CultureInfo.InvariantCulture), Convert.ToDouble((string) reading["heading"], CultureInfo.InvariantCulture), Convert.ToDouble((string) reading["batteryLevel"], CultureInfo.InvariantCulture), Convert.ToDouble((string) reading["mileAge"], CultureInfo.InvariantCulture), DateTime.Now, (string) reading["rawInputs"]))
                      module1Panel.module1.update_currentlog(assetCode, (string) reading["deviceTime"], DateTime.Now.ToString(), assetName);
                    // lastDeviceTime is read once per asset and not refreshed inside the loop.
                    // Every reading whose time differs from the stored one is inserted, and only a
                    // reading matching it is skipped.
                    if (deviceTime != lastDeviceTime)
                      module1Panel.module1.insertlog_deviceeventlog(Convert.ToDateTime((string) reading["deviceTime"]), assetCode, Convert.ToDateTime((string) reading["deviceTime"]), Convert.ToDouble((string) reading["latitude"], CultureInfo.InvariantCulture), Convert.ToDouble((string) reading["longitude"], CultureInfo.InvariantCulture), Convert.ToDouble((string) reading["speedKPH"], CultureInfo.InvariantCulture), Convert.ToDouble((string) reading["heading"], CultureInfo.InvariantCulture), Convert.ToDouble((string) reading["batteryLevel"], CultureInfo.InvariantCulture), Convert.ToDouble((string) reading["mileAge"], CultureInfo.InvariantCulture), "", DateTime.Now, (string) reading["rawInputs"]);
                  }
                }
              }
              else
              {
                // Reached when SelectAllAssets returns no rows; ReadLine then holds the worker
                // thread.
                Console.WriteLine("please enter the correct information!");
                Console.ReadLine();
              }
            }
            else
            {
              Console.WriteLine("wrong information!");
              Console.ReadLine();
            }
          }
          else
            Console.WriteLine("Please check internet connection!");
        }
        catch (Exception ex)
        {
          // Only the message is recorded, without the exception type or stack.
          LogFileWrite(ex.Message);
        }
      }
    }

    /// <summary>
    /// Receives exceptions thrown in bw_DoWork outside its try; only the message is kept.
    /// </summary>
    private static void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      if (e.Error != null)
        LogFileWrite(e.Error.Message);
    }

    private static void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
    }

    /// <summary>
    /// Appends one line to C:\LogError\ProgramLog-&lt;yyyyMMdd&gt;.txt, named for today's date,
    /// creating the folder and file on first use. Nothing here catches I/O errors, so a failed
    /// write throws into the caller; inside bw_DoWork's catch, that exception leaves the worker and
    /// reaches bw_RunWorkerCompleted.
    /// </summary>
    public static void LogFileWrite(string message)
    {
      FileStream fileStream = null;
      StreamWriter streamWriter = null;
      try
      {
        string logFolder = "C:\\LogError\\";
        string path = logFolder + "ProgramLog-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
        if (path.Equals(""))
          return;
        FileInfo fileInfo = new FileInfo(path);
        DirectoryInfo logDirInfo = new DirectoryInfo(fileInfo.DirectoryName);
        if (!logDirInfo.Exists)
          logDirInfo.Create();
        // A new file is created; an existing one is opened in append mode so earlier lines are
        // kept.
        fileStream = !fileInfo.Exists ? fileInfo.Create() : new FileStream(path, FileMode.Append);
        streamWriter = new StreamWriter(fileStream);
        streamWriter.WriteLine(message);
      }
      finally
      {
        // Closing the writer first flushes its buffered text into the stream before the stream is
        // closed.
        if (streamWriter != null)
          streamWriter.Close();
        if (fileStream != null)
          fileStream.Close();
      }
    }

    public class userKey
    {
      [JsonProperty(PropertyName = "userName")]
      public string userName { get; set; }

      [JsonProperty(PropertyName = "passCode")]
      public string passCode { get; set; }

      [JsonProperty(PropertyName = "apiKey")]
      public string apiKey { get; set; }

      [JsonProperty(PropertyName = "action")]
      public string action { get; set; }

      [JsonProperty(PropertyName = "hostName")]
      public string hostName { get; set; }

      [JsonProperty(PropertyName = "assetCode")]
      public string assetCode { get; set; }
    }

    /// <summary>
    /// Status reply shape; success holds the code compared against "1002" in bw_DoWork.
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

      public int assetID { get; set; }
    }

    /// <summary>
    /// Asset-list reply; bw_DoWork iterates data and reads each entry's name and code.
    /// </summary>
    public class total_Asset
    {
      public string message { get; set; }

      public List<Account_Asset> data { get; set; }
    }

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
  }
}
